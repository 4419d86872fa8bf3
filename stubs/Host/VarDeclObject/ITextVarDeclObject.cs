// Stand-in for the host's API: a declaration written as text.
namespace _3S.CoDeSys.VarDeclObject
{
    public interface ITextDocument
    {
        string Text { get; set; }
    }

    public interface ITextVarDeclObject
    {
        ITextDocument TextDocument { get; }
    }
}

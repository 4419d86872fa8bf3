// Stand-in for the host's API: kinds of POU.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public enum Operator
    {
        Program,
        FunctionBlock,
        Function
    }
}

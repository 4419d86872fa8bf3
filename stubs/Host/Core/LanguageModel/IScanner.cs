// Stand-in for the host's API: the IEC text scanner and its tokens.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public enum TokenType { EndOfText, Identifier, Keyword, Literal, Operator, Unknown }

    public interface IToken
    {
        TokenType Type { get; }
        string Text { get; }
    }

    public interface IScanner
    {
        /// <summary>Reads the next token; EndOfText at the end.</summary>
        void GetNext(ref IToken token);

        /// <summary>Reads the next token if it has the given type and returns its length, else 0.</summary>
        int Match(TokenType type, bool bConsume, ref IToken token);
    }
}

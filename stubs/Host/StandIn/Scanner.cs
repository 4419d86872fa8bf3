// Stand-in for the host's API: scans IEC 61131-3 text into identifiers, keywords, literals and
// operators.
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core.LanguageModel;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Scans by skipping white space and reading one token. A word is a keyword when it is in the
    /// fixed list (case ignored), Unknown when it has two underscores in a row, and an identifier
    /// otherwise. A token that starts with a digit is a literal, and any other character is a
    /// one-character operator. Unlike an IEC 61131-3 scanner, this stub recognizes no comments, no
    /// string literals and no multi-character operators such as :=.
    /// </summary>
    public class Scanner : IScanner
    {
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ABS", "ACTION", "AND", "ANY", "ARRAY", "AT", "BOOL", "BY", "BYTE", "CASE", "CONFIGURATION", "CONSTANT",
            "DATE", "DINT", "DO", "DT", "DWORD", "ELSE", "ELSIF", "END_ACTION", "END_CASE", "END_CONFIGURATION",
            "END_FOR", "END_FUNCTION", "END_FUNCTION_BLOCK", "END_IF", "END_PROGRAM", "END_REPEAT", "END_RESOURCE",
            "END_STRUCT", "END_TYPE", "END_VAR", "END_WHILE", "EXIT", "FALSE", "FOR", "FUNCTION", "FUNCTION_BLOCK",
            "IF", "INT", "INTERFACE", "LINT", "LREAL", "LWORD", "METHOD", "MOD", "NOT", "OF", "OR", "POINTER",
            "PROGRAM", "PROPERTY", "REAL", "REFERENCE", "REPEAT", "RESOURCE", "RETAIN", "RETURN", "SINT", "STRING",
            "STRUCT", "SUPER", "THEN", "THIS", "TIME", "TO", "TOD", "TRUE", "TYPE", "UDINT", "UINT", "ULINT", "UNTIL",
            "USINT", "VAR", "VAR_CONFIG", "VAR_EXTERNAL", "VAR_GLOBAL", "VAR_IN_OUT", "VAR_INPUT", "VAR_OUTPUT",
            "VAR_STAT", "VAR_TEMP", "WHILE", "WORD", "WSTRING", "XOR"
        };

        private readonly string text;
        private int position;

        public Scanner(string text) { this.text = text ?? ""; }

        public void GetNext(ref IToken token)
        {
            token = Read();
            position += token.Text.Length;
        }

        public int Match(TokenType type, bool bConsume, ref IToken token)
        {
            Token next = Read();
            if (next.Type != type)
                return 0;
            token = next;
            if (bConsume)
                position += next.Text.Length;
            return next.Text.Length;
        }

        private Token Read()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
                position++;
            if (position >= text.Length)
                return new Token(TokenType.EndOfText, "");
            int start = position, end = position;
            char c = text[start];
            if (char.IsLetter(c) || c == '_')
            {
                while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                    end++;
                string word = text.Substring(start, end - start);
                if (Keywords.Contains(word))
                    return new Token(TokenType.Keyword, word);
                // IEC identifiers have no two underscores in a row.
                return new Token(word.Contains("__") ? TokenType.Unknown : TokenType.Identifier, word);
            }
            if (char.IsDigit(c))
            {
                while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_' || text[end] == '#' || text[end] == '.'))
                    end++;
                return new Token(TokenType.Literal, text.Substring(start, end - start));
            }
            return new Token(TokenType.Operator, c.ToString());
        }

        private class Token : IToken
        {
            public Token(TokenType type, string text) { Type = type; Text = text; }
            public TokenType Type { get; private set; }
            public string Text { get; private set; }
        }
    }
}

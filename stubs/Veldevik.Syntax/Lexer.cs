// Stand-in for the maker's syntax library (Veldevik.Syntax.Lexer): the lexer types that the
// editor's painting reads, with only the members it uses.
using System;
using System.Collections.Generic;
using SD = System.Drawing;

namespace Veldevik.Syntax.Lexer
{
    /// <summary>
    /// States of a character that painting reacts to.
    /// </summary>
    [Flags]
    public enum TextStyle
    {
        Default = 0,
        Space = 0x1,
        Tab = 0x2,
        Whitespace = 0x4,
        Whitespace2 = 0x8,
        Selection = 0x10,
        HyperText = 0x20,
        Outlining = 0x40,
        OutlineSectionStart = 0x80,
        Brace = 0x100,
        BraceMatch = 0x200,
        BraceErr = 0x400,
        Reference = 0x800,
        SearchResult = 0x1000,
        CodeSnippet = 0x2000,
        SyntaxError = 0x4000,
        ErrorUnderline = 0x8000,
        WarningUnderline = 0x10000,
        InfoUnderline = 0x20000,
        MisspelledWord = 0x40000,
    }

    /// <summary>
    /// The colouring of one character: its states and its lexer style, counted from 1 (0: none).
    /// </summary>
    public struct StringItemInfo
    {
        public TextStyle TextStyle { get; set; }

        public byte Data { get; set; }
    }

    /// <summary>
    /// A lexer style: the font style and colours of a kind of token.
    /// </summary>
    public interface ILexStyle
    {
        SD.FontStyle FontStyle { get; }

        SD.Color ForeColor { get; }

        SD.Color BackColor { get; }
    }

    /// <summary>
    /// A lexer, known here by its styles.
    /// </summary>
    public interface ILexer
    {
        IList<ILexStyle> Styles { get; }
    }
}

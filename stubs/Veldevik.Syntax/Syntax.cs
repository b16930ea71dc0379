// Stand-in for the maker's syntax library (Veldevik.Syntax): the types that the editor's painting
// and scroll-bar annotations read, with only the members they use.
using SD = System.Drawing;

namespace Veldevik.Syntax
{
    public enum SyntaxErrorType
    {
        Error,
        Warning,
        Info,
        Hint,
    }

    /// <summary>
    /// A lexer that parses, and knows where content dividers fall.
    /// </summary>
    public interface ISyntaxParser
    {
        bool IsContentDivider(int line);
    }

    public static class SyntaxConsts
    {
        public static readonly SD.Color DefaultSyntaxWarningForeColor = SD.Color.Green;
        public static readonly SD.Color DefaultInfoForeColor = SD.Color.Gray;
    }
}

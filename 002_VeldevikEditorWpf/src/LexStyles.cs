using Veldevik.Syntax.Lexer;

namespace Veldevik.Editor.Wpf
{
    public partial class SyntaxPaint
    {
        /// <summary>
        /// Hands back the item's text style and returns the lexer style it is coloured with: Data
        /// counts the lexer's styles from 1, and 0, like a missing lexer or style, gives null.
        /// </summary>
        public ILexStyle GetLexStyle(StringItemInfo item, ref TextStyle textStyle)
        {
            textStyle = item.TextStyle;
            ILexer lexer = Lexer;
            int index = item.Data - 1;
            return lexer != null && index >= 0 && index < lexer.Styles.Count ? lexer.Styles[index] : null;
        }
    }

    internal partial class VisualLine
    {
        private ILexStyle GetLexStyle(StringItemInfo item, ref TextStyle textStyle)
        {
            return editor.SyntaxPaint.GetLexStyle(item, ref textStyle);
        }
    }
}

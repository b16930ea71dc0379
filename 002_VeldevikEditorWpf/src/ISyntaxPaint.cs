/*
 * Declares what the editor needs from a painter: widths of line parts or strings, font and back
 * colours, and the lexer style of a coloured item.
 */
using Veldevik.Syntax.Lexer;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// Measures and colours the editor's text.
    /// </summary>
    public interface ISyntaxPaint
    {
        double MeasureLine(int index, int pos, int len);

        double MeasureLine(string line, StringItemInfo[] colorData, int pos, int len);

        double StringWidth(string text);

        System.Drawing.Color GetFontColor(System.Drawing.Color color, TextStyle textStyle);

        System.Drawing.Color GetBackColor(bool readOnly);

        /// <summary>
        /// The item's text style comes back through the ref argument.
        /// </summary>
        ILexStyle GetLexStyle(StringItemInfo item, ref TextStyle textStyle);
    }
}

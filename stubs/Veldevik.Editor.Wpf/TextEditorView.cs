// Plain stand-in for the maker's editor view (TextEditorView, its content area and display
// lines): one display line a text line, each drawn by a real VisualLine. Only the members that
// Veldevik.Editor.Wpf calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Veldevik.Syntax;
using Veldevik.Syntax.Lexer;
using SD = System.Drawing;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// The text's display lines: without word wrap or outlining each is a line of the source.
    /// </summary>
    public class DisplayLines
    {
        readonly TextEditor editor;

        public DisplayLines(TextEditor editor)
        {
            this.editor = editor;
        }

        public int DisplayCount => editor.Lines.Count;

        public string this[int index] => index >= 0 && index < editor.Lines.Count ? editor.Lines[index] : string.Empty;

        public SD.Point PointToDisplayPoint(int x, int y, bool visible)
        {
            return new SD.Point(x, y);
        }

        public SD.Point DisplayPointToPoint(int x, int y)
        {
            return new SD.Point(x, y);
        }

        /// <summary>
        /// The line's text and the colouring of each character: spaces, tabs, and syntax errors with
        /// their kind.
        /// </summary>
        public void GetStringAndColorData(int index, ref string text, ref StringItemInfo[] colorData)
        {
            text = this[index];
            colorData = new StringItemInfo[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                    colorData[i].TextStyle = TextStyle.Space;
                else if (text[i] == '\t')
                    colorData[i].TextStyle = TextStyle.Tab;
            }
            foreach (var error in editor.Source.SyntaxErrors)
            {
                if (error.Position.Y != index || error.ErrorType == SyntaxErrorType.Hint)
                    continue;
                TextStyle kind = error.ErrorType == SyntaxErrorType.Error ? TextStyle.ErrorUnderline :
                    error.ErrorType == SyntaxErrorType.Warning ? TextStyle.WarningUnderline : TextStyle.InfoUnderline;
                for (int i = error.Position.X; i < Math.Min(text.Length, error.Position.X + error.Length); i++)
                    colorData[i].TextStyle |= TextStyle.SyntaxError | kind;
            }
        }
    }

    /// <summary>
    /// The editor's area for text, holding its text view.
    /// </summary>
    public class ContentArea : Border
    {
        public ContentArea(TextEditorView textView)
        {
            TextView = textView;
            Child = textView;
            ClipToBounds = true;
        }

        public TextEditorView TextView { get; }
    }

    /// <summary>
    /// Draws the display lines from the first one scrolled to, a VisualLine each.
    /// </summary>
    public class TextEditorView : FrameworkElement
    {
        readonly VisualCollection lines;
        int firstLine;

        public TextEditorView(TextEditor editor)
        {
            Editor = editor;
            lines = new VisualCollection(this);
        }

        public TextEditor Editor { get; }

        public Typeface CreateTypeface(Control control)
        {
            return new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch);
        }

        public void ScrollTo(int line)
        {
            firstLine = line;
            Rebuild();
        }

        public void Rebuild()
        {
            lines.Clear();
            int count = Editor.DisplayLines.DisplayCount;
            for (int index = firstLine; index < count && index < firstLine + Editor.LinesInHeight + 1; index++)
            {
                string text = string.Empty;
                StringItemInfo[] colorData = null;
                Editor.DisplayLines.GetStringAndColorData(index, ref text, ref colorData);
                var line = new VisualLine(this, index, text, colorData, false, index, SyntaxErrorType.Error);
                line.Offset = new Vector(0, (index - firstLine) * Editor.LineHeight);
                lines.Add(line);
            }
        }

        protected override int VisualChildrenCount => lines.Count;

        protected override Visual GetVisualChild(int index)
        {
            return lines[index];
        }
    }
}

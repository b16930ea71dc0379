// Plain stand-in for the maker's editor settings: whitespace, braces, outlining, line separator,
// hypertext, spelling, selection and scrolling, with only the members that Veldevik.Editor.Wpf
// reads. Colours left Empty mean "not set".
using System;
using System.Windows.Controls.Primitives;
using Veldevik.Common.UI;
using SD = System.Drawing;

namespace Veldevik.Editor.Wpf
{
    [Flags]
    public enum SelectionOptions
    {
        None = 0,
        DrawBorder = 0x1,
        HideSelection = 0x2,
        SelectBeyondEol = 0x4,
        UseColors = 0x8,
    }

    public enum SelectionType
    {
        Stream,
        Block,
    }

    [Flags]
    public enum SeparatorOptions
    {
        None = 0,
        SeparateLines = 0x1,
    }

    [Flags]
    public enum OutlineOptions
    {
        None = 0,
        DrawButtons = 0x1,
    }

    [Flags]
    public enum LineStyleOptions
    {
        None = 0,
        BeyondEol = 0x1,
        InvertColors = 0x2,
    }

    public static class EditConsts
    {
        public const int MaxPaintChar = 1000;
        public static readonly SD.Color DefaultHighlightOutlineAreaColor = SD.Color.FromArgb(0xE0, 0xE0, 0xE0);
    }

    public class Whitespace
    {
        public bool Visible { get; set; }

        public char SpaceSymbol { get; set; } = '\u00B7';

        public char LongSpaceSymbol { get; set; } = '\u00B0';

        public char TabSymbol { get; set; } = '\u00BB';

        public char EolSymbol { get; set; } = '\u00B6';

        public char EofSymbol { get; set; } = '\u00A4';

        public char WordWrapSymbol { get; set; } = '\u21B5';

        public string EolString => EolSymbol.ToString();

        public string EofString => EofSymbol.ToString();

        public string WordWrapString => WordWrapSymbol.ToString();

        public SD.Color SymbolColor { get; set; } = SD.Color.Empty;
    }

    public interface IEditBraceMatching
    {
        bool UseRoundRect { get; }

        SD.FontStyle FontStyle { get; }

        SD.Color ForeColor { get; }

        SD.Color BackColor { get; }
    }

    public class Braces : IEditBraceMatching
    {
        public bool UseRoundRect { get; set; }

        public SD.FontStyle FontStyle { get; set; } = SD.FontStyle.Bold;

        public SD.Color ForeColor { get; set; } = SD.Color.Empty;

        public SD.Color BackColor { get; set; } = SD.Color.Empty;
    }

    public interface ILineSeparator
    {
        SeparatorOptions Options { get; }

        SD.Color LineColor { get; }

        SD.Color HighlightForeColor { get; }

        SD.Color HighlightBackColor { get; }

        bool NeedHighlightDisplayLine(int index);
    }

    /// <summary>
    /// Separates lines and highlights the caret's line when its colours are set.
    /// </summary>
    public class LineSeparator : ILineSeparator
    {
        readonly TextEditor editor;

        public LineSeparator(TextEditor editor)
        {
            this.editor = editor;
        }

        public SeparatorOptions Options { get; set; }

        public SD.Color LineColor { get; set; } = SD.Color.Empty;

        public SD.Color HighlightForeColor { get; set; } = SD.Color.Empty;

        public SD.Color HighlightBackColor { get; set; } = SD.Color.Empty;

        public bool NeedHighlightDisplayLine(int index)
        {
            return index == editor.Position.Y;
        }
    }

    public class Outlining
    {
        public OutlineOptions OutlineOptions { get; set; } = OutlineOptions.DrawButtons;

        public SD.Color OutlineColor { get; set; } = SD.Color.Empty;
    }

    /// <summary>
    /// A collapsible range; Visible when it is expanded.
    /// </summary>
    public class OutlineRange : TextRange
    {
        public OutlineRange(SD.Point startPoint, SD.Point endPoint, bool visible)
            : base(startPoint, endPoint)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }

    public class HyperText
    {
        public SD.Color UrlColor { get; set; } = SD.Color.Blue;

        public SD.FontStyle UrlStyle { get; set; } = SD.FontStyle.Underline;
    }

    public class Spelling
    {
        public SD.Color SpellColor { get; set; } = SD.Color.Red;
    }

    /// <summary>
    /// A selection from one (column, line) to another; empty when both are equal.
    /// </summary>
    public class Selection
    {
        public SD.Point Start { get; set; }

        public SD.Point End { get; set; }

        public SelectionOptions Options { get; set; }

        public SelectionType SelectionType { get; set; }

        public bool IsEmpty => Start == End;

        /// <summary>
        /// The columns selected on the line, from included to excluded; int.MaxValue when the
        /// selection goes on past the line's end.
        /// </summary>
        public bool GetSelectionForLine(int line, out int from, out int to)
        {
            from = 0;
            to = 0;
            SD.Point start = Start.Y < End.Y || (Start.Y == End.Y && Start.X <= End.X) ? Start : End;
            SD.Point end = start == Start ? End : Start;
            if (IsEmpty || line < start.Y || line > end.Y)
                return false;
            from = line == start.Y ? start.X : 0;
            to = line == end.Y ? end.X : int.MaxValue;
            return true;
        }
    }

    public interface IScrolling
    {
        ScrollingOptions Options { get; }

        ScrollBar VScrollBar { get; }
    }

    public class Scrolling : IScrolling
    {
        public ScrollingOptions Options { get; set; } = ScrollingOptions.VerticalScrollBarAnnotations;

        public ScrollBar VScrollBar { get; set; }
    }
}

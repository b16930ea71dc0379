/*
 * Builds one display line of the editor as a WPF drawing. The constructor walks the line's
 * characters, cuts them into runs wherever the lexer style, the selection state or the line style
 * changes, and turns each run into a TextFragmentData through AddTextFragment. While doing so it
 * records rectangles for the selection, highlights, underlines, snippets, bookmarks and separators
 * in nullable fields. Those fields and the fragments feed Render, which the constructor calls
 * last: Render draws background shapes, then the text through a TextFormatter over a
 * LineTextSource, then the overlays. The bounds fields are read only by Render, so every one must
 * be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.TextFormatting;

using SD = System.Drawing;
using SWM = System.Windows.Media;
using WF = System.Windows.Forms;
using Veldevik.Syntax;
using Veldevik.Syntax.Lexer;
using Veldevik.Common;

namespace Veldevik.Editor.Wpf
{
    internal partial class VisualLine : DrawingVisual
    {
        /// <summary>
        /// Owning editor; the constructor and AddTextFragment read colors, fonts, selection,
        /// outlining and whitespace settings from it.
        /// </summary>
        private TextEditor editor;
        private LineTextSource textSource;
        /// <summary>
        /// Raw text of the line, without any whitespace marker; the marker is added only to a local
        /// copy in the constructor.
        /// </summary>
        private string text;
        /// <summary>
        /// Per-character style data; entry i describes character i of the line, so it must be at
        /// least as long as the text.
        /// </summary>
        private StringItemInfo[] colorData;

        private IEditBraceMatching braces;
        private ILineSeparator lineSeparator;
        /// <summary>
        /// Reused buffer that the source's LineStyles fills for this display line; GetLineStyleAt
        /// searches it.
        /// </summary>
        private List<ILineStyle> internalLineStyles = new List<ILineStyle>();
        /// <summary>
        /// Line style of the run being built; once the constructor ends it holds the style of the
        /// last run, which Render uses to fill beyond the end of the line.
        /// </summary>
        private IEditLineStyle oldLineStyle;
        private SD.Color selForeColor;
        /// <summary>
        /// Index of the source line, as opposed to Index, which counts display lines; selection,
        /// read-only state and outline ranges are checked against it.
        /// </summary>
        private int realLine = 0;
        private bool readOnly = false;

        private Pen lineSeparatorPen = null;
        private Pen selPen = null;
        /// <summary>
        /// Underline segments keyed by their rectangle, so a later entry for the same rectangle can
        /// replace an earlier pen.
        /// </summary>
        private IDictionary<Rect, Pen> errorUnderlineBounds = new Dictionary<Rect, Pen>();

        /// <summary>
        /// One rectangle per code-snippet fragment; unlike the single-rect fields below, every
        /// snippet on the line is kept.
        /// </summary>
        private IList<Rect?> snippetHighlightBoundsList = new List<Rect?>();
        /// <summary>
        /// Each nullable rectangle below means "draw this" when set and "skip it" when null; Render
        /// checks HasValue on each.
        /// </summary>
        private Rect? outlineSectionBounds;
        private Rect? referencesBounds;
        private Rect? searchResultsBounds;
        private Rect? selectionBounds;
        private Rect? lineSeparatorBounds;
        private Rect? lineStyleBeyondEolBounds;
        private Rect? lineHighlightBounds;
        private Rect? lineSeparateBounds;
        private Rect? outlineHighlightBounds;
        private Rect? lineBookmarkBounds;

        /// <summary>
        /// Builds the fragments and bounds for display line index, then renders;
        /// needsErrorUnderlineAfterLineEnd and errorType add a wavy underline just past the text.
        /// </summary>
        public VisualLine(TextEditorView textEditorView, int index, string line,
            StringItemInfo[] colorData, bool needsErrorUnderlineAfterLineEnd,
            int realLine, SyntaxErrorType errorType)
        {
            // With a null line or null color data the visual stays empty: no fields beyond the
            // defaults are set, TextSource stays null and Render is not called.
            if (line is null || colorData is null) return;
            Index = index;
            text = line;
            this.colorData = colorData;
            editor = textEditorView.Editor;
            braces = editor.Braces;
            lineSeparator = editor.LineSeparator;
            // The three-argument FromArgb drops the alpha of the selection fore color, giving an
            // opaque color.
            selForeColor = SD.Color.FromArgb(editor.SelectionForeColor.R, editor.SelectionForeColor.G, editor.SelectionForeColor.B);
            List<TextFragmentData> fragments = new List<TextFragmentData>();
            int lineLength = line != null ? line.Length : 0;
            int fromSelCol = 0;
            int toSelCol = 0;
            // The short-circuit leaves fromSelCol and toSelCol at 0 when there is no selection;
            // otherwise they hold the selected column range on this display line.
            bool selectionLine = !editor.Selection.IsEmpty && editor.Selection.GetSelectionForLine(index,
                out fromSelCol, out toSelCol);
            bool inSel = false;
            this.realLine = realLine;
            // Read-only lines get their default background from SyntaxPaint.GetBackColor(readOnly)
            // in the color helpers.
            readOnly = ((IEdit)editor.Source).LineIsReadonly(realLine);
            IList<ILineStyle> lineStyles = internalLineStyles;
            textEditorView.Editor.Source.LineStyles.GetLineStyles(index, lineStyles);
            // The style at column 0 opens the first run; the loop below compares later columns
            // against it.
            oldLineStyle = GetLineStyleAt(index, 0, lineStyles);
            // Only X is advanced and used, as the running left edge of the next fragment.
            Point pt = new Point(0, index);
            bool needHighlight = lineSeparator.NeedHighlightDisplayLine(index);
            bool separateLines = (lineSeparator.Options & SeparatorOptions.SeparateLines) != 0;
            if ((lineSeparator.HighlightBackColor != SD.Color.Empty) & needHighlight)
            {
                // A zero-height rectangle at the bottom of the line; Render uses only its width
                // for the highlight fill and its bottom edge for the separator lines.
                lineHighlightBounds = new Rect(0, editor.LineHeight, 32000, 0);
            }
            if ((lineSeparator.LineColor != SD.Color.Empty) & separateLines)
            {
                lineSeparateBounds = new Rect(0, editor.LineHeight, 32000, 0);
                lineSeparatorPen = new SWM.Pen(new SWM.SolidColorBrush(SWM.Color.FromRgb(lineSeparator.LineColor.R,
                    lineSeparator.LineColor.G, lineSeparator.LineColor.B)), 1);
            }
            if ((editor.Selection.Options & SelectionOptions.DrawBorder) != 0)
            {
                selPen = new SWM.Pen(new SolidColorBrush(editor.SectionBorderColor), 1);
            }
            // The real line must lie inside the active outline range, both end rows included, and
            // the range must be visible.
            bool needsOutlineHighlight = editor.ActiveOutlineRange != null && editor.ActiveOutlineRange.Visible &&
                this.realLine >= editor.ActiveOutlineRange.StartPoint.Y && this.realLine <= editor.ActiveOutlineRange.EndPoint.Y;
            if (needsOutlineHighlight)
            {
                outlineHighlightBounds = new Rect(0, editor.LineHeight, 32000, 0);
            }
            if (editor.DrawLineBookmarks)
            {
                // draw bookmark
                int bookmarkHeight = 4;
                // Looks up a bookmark on this display line; its source position is mapped to a
                // display point and measured to get the x of its column.
                IBookMark bookmark = editor.Source.BookMarks.FindBookMark(editor.Source.BookMarks.GetBookMark(index));
                if (bookmark != null)
                {
                    SD.Point bp = editor.DisplayLines.PointToDisplayPoint(bookmark.Position.X, bookmark.Position.Y, false);
                    double bpLeft = editor.SyntaxPaint.MeasureLine(bp.Y, 0, bp.X);
                    // A 4 by 4 box at the bottom of the line, which Render fills as a small
                    // triangle.
                    lineBookmarkBounds = new Rect(bpLeft, editor.LineHeight - bookmarkHeight, bookmarkHeight, bookmarkHeight);
                }
            }

            if (line != string.Empty)
            {
                // Run splitting: for example, "abcdef" in one style with fromSelCol 2 and toSelCol
                // 4 gives InSelection true only for columns 2 and 3, so the runs are [0,1], [2,3]
                // and [4,5].
                StringItemInfo transparentStyle = colorData[0];
                StringItemInfo colorStyle = transparentStyle;
                int colorStyleStart = 0;
                inSel = selectionLine && InSelection(0, realLine, fromSelCol, toSelCol);
                bool newInSel = inSel;
                IEditLineStyle colorLineStyle = oldLineStyle;
                // Starts at 1 because column 0 already seeded the first run; each column i either
                // extends the run or closes [colorStyleStart, i - 1].
                for (int i = 1; i < lineLength; i++)
                {
                    transparentStyle = colorData[i];
                    // in selection/not in selection
                    newInSel = selectionLine && InSelection(i, realLine, fromSelCol, toSelCol);
                    colorLineStyle = GetLineStyleAt(index, i, lineStyles);
                    // A run is closed when it grows past EditConsts.MaxPaintChar characters, when
                    // selection state or lexer style changes, or when the line style changes in a
                    // way EqualLineStyles does not tolerate.
                    if (i - colorStyleStart > EditConsts.MaxPaintChar ||
                        (!(newInSel == inSel && EqualStyles(colorStyle, transparentStyle, colorStyleStart, i, line, true))) ||
                        (!EqualLineStyles(colorLineStyle, oldLineStyle, transparentStyle, colorStyle)))
                    {
                        double fragmentStart = pt.X;
                        TextFragmentRenderingArgs args = new TextFragmentRenderingArgs
                        {
                            Line = line,
                            Style = colorStyle,
                            LineStyle = oldLineStyle,
                            InSelection = inSel,
                            LineIndex = this.realLine,
                            StartCharIndex = colorStyleStart,
                            EndCharIndex = i - 1,
                            IsSpecialSymbol = false
                        };
                        // AddTextFragment returns the measured width, so pt.X becomes the left
                        // edge of the next run.
                        pt.X += AddTextFragment(fragments, pt, args);
                        // Consecutive selected runs widen one selection rectangle instead of
                        // making several.
                        if (inSel) UpdateSelectionBounds(fragmentStart, pt.X);
                        colorStyle = transparentStyle;
                        colorStyleStart = i;
                        oldLineStyle = colorLineStyle;
                        inSel = newInSel;
                    }
                }
                // Closes the last open run, which ends at the last character of the line.
                if (colorStyleStart < lineLength)
                {
                    double fragmentStart = pt.X;
                    TextFragmentRenderingArgs args = new TextFragmentRenderingArgs
                    {
                        Line = line,
                        Style = colorStyle,
                        LineStyle = oldLineStyle,
                        InSelection = inSel,
                        LineIndex = this.realLine,
                        StartCharIndex = colorStyleStart,
                        EndCharIndex = lineLength - 1,
                        IsSpecialSymbol = false
                    };
                    pt.X += AddTextFragment(fragments, pt, args);
                    if (inSel)
                    {
                        // GetSelection
                        editor.Selection.GetSelectionForLine(index + 1, out _, out int to);
                        UpdateSelectionBounds(fragmentStart, pt.X + (to > 0 &&
                            editor.Selection.SelectionType != SelectionType.Block ? editor.WideSpaceWidth : 0), true);
                    }
                }
                // Only the style of the last run counts: it fills from the end of the text to the
                // right.
                if (oldLineStyle != null && (oldLineStyle.Options & LineStyleOptions.BeyondEol) != 0)
                {
                    // Update last line bounds in case it has line style with beyond EOL.
                    lineStyleBeyondEolBounds = new Rect(pt.X, 0, 32000, editor.LineHeight);
                }
            }
            else
            {
                // An empty selected line still shows a selection one wide space wide, so the line
                // break looks selected; block selections are handled further down.
                if (selectionLine && editor.Selection.SelectionType != SelectionType.Block)
                    UpdateSelectionBounds(pt.X, pt.X + editor.WideSpaceWidth, true);
            }

            // whitespaces
            if (editor.WhitespaceVisible)
            {
                string attString = string.Empty;
                bool stringIsBreak = false;
                if (editor.Whitespace.Visible)
                {
                    // The line counts as wrapped when word wrap is on, the next display line
                    // starts past column 0 of its source line, and this is not the last display
                    // line.
                    stringIsBreak = editor.WordWrap && editor.DisplayLines.DisplayPointToPoint(0, index + 1).X > 0 &&
                        index < editor.DisplayLines.DisplayCount - 1;
                }
                // A '\0' symbol turns that marker off, so attString stays empty and no marker
                // fragment is added.
                if (stringIsBreak && editor.Whitespace.WordWrapSymbol != '\0') attString = editor.Whitespace.WordWrapString;
                else if (!stringIsBreak)
                {
                    // The last display line gets the end-of-file marker; other unwrapped lines get
                    // the end-of-line marker.
                    bool isEof = index == editor.DisplayLines.DisplayCount - 1;
                    if (isEof && editor.Whitespace.EofSymbol != '\0') attString = editor.Whitespace.EofString;
                    else if (!isEof && editor.Whitespace.EolSymbol != '\0') attString = editor.Whitespace.EolString;
                }

                if (attString != string.Empty)
                {
                    // The marker is appended to the local line only, so the field text and the
                    // color data still match the real characters. The marker fragment sits at
                    // index lineLength, one position past the real text.
                    line += attString;
                    var markerStyle = new StringItemInfo
                    {
                        TextStyle = TextStyle.Space,
                        Data = 7
                    };
                    // The marker fragment covers the single position lineLength and is flagged as
                    // special so AddTextFragment does not swap its characters for whitespace
                    // symbols.
                    TextFragmentRenderingArgs markerArgs = new TextFragmentRenderingArgs
                    {
                        Line = line,
                        Style = markerStyle,
                        LineStyle = oldLineStyle,
                        InSelection = inSel,
                        LineIndex = this.realLine,
                        StartCharIndex = lineLength,
                        EndCharIndex = lineLength,
                        IsSpecialSymbol = true
                    };
                    // The marker's width is added to pt.X, so the after-end underline below starts
                    // after the marker.
                    pt.X += AddTextFragment(fragments, pt, markerArgs, attString);
                }
            }

            if (selectionLine && editor.Selection.SelectionType == SelectionType.Block)
            {
                // int.MaxValue means the block reaches the right edge; it is turned into the
                // number of wide-space columns that fit, for example width 400 and wide space 8
                // give 51.
                if (toSelCol == int.MaxValue)
                    toSelCol = Convert.ToInt32(editor.ContentArea.ActualWidth / editor.WideSpaceWidth) + 1;
                // A zero-width block selection is drawn as a bar one unit wide at its column.
                if (toSelCol == fromSelCol)
                {
                    double selleft = editor.SyntaxPaint.MeasureLine(line, colorData, 0, fromSelCol);
                    UpdateSelectionBounds(selleft, selleft + 1);
                }
                else if (toSelCol > lineLength)
                {
                    double selleft = editor.SyntaxPaint.MeasureLine(line, colorData, 0, fromSelCol);
                    double selright = editor.SyntaxPaint.MeasureLine(line, colorData, 0, toSelCol);
                    UpdateSelectionBounds(selleft, selright);
                }
            }

            // The text source gets the local line, marker included, and the fragments in
            // left-to-right order, matching the character positions they cover.
            textSource = new LineTextSource(line, fragments.ToArray(), editor.FontSize, editor.ContentArea.TextView.CreateTypeface(editor));

            // The wavy underline after the line end is one and a half wide spaces long, starting
            // where the text or marker ended.
            if (needsErrorUnderlineAfterLineEnd) errorUnderlineBounds.Add(new Rect(pt.X, editor.LineHeight,
                editor.WideSpaceWidth * 1.5, 0), GetWavePen(errorType));
            // Render runs last because it reads every bounds field and the text source built
            // above.
            Render();
        }

        /// <summary>
        /// Rectangle of the last outline-section fragment on the line, or null when there is none
        /// or outline buttons are off.
        /// </summary>
        public Rect? OutlineSectionBounds => outlineSectionBounds;
        public int Index { get; set; }

        /// <summary>
        /// Null when the constructor returned early on null input.
        /// </summary>
        public LineTextSource TextSource { get { return textSource; } }

        public int RealLine { get { return realLine; } }

        // custom
        public bool EqualStyles(StringItemInfo style1, StringItemInfo style2, bool useColors)
        {
            TextStyle textStyle1 = TextStyle.Default;
            TextStyle textStyle2 = TextStyle.Default;
            ILexStyle lexStyle1 = GetLexStyle(style1, ref textStyle1);
            ILexStyle lexStyle2 = GetLexStyle(style2, ref textStyle2);
            return EqualStates(textStyle1, textStyle2) &&
                (lexStyle1 == lexStyle2 || (lexStyle1 != null && lexStyle2 != null && lexStyle1.FontStyle == lexStyle2.FontStyle &&
                (!useColors || (lexStyle1.ForeColor == lexStyle2.ForeColor && lexStyle1.BackColor == lexStyle2.BackColor))));
        }

        public System.Drawing.FontStyle GetFontStyle(System.Drawing.FontStyle fontStyle, TextStyle textStyle)
        {
            // Hypertext adds the URL font style; a matched brace adds the brace font style only
            // when braces are not drawn as round rectangles and the state does not also fully
            // carry Reference or SearchResult.
            if ((textStyle & TextStyle.HyperText) != 0) return fontStyle | editor.HyperText.UrlStyle;
            else if ((textStyle & TextStyle.BraceMatch) != 0 && (textStyle & TextStyle.Reference) != TextStyle.Reference &&
                (textStyle & TextStyle.SearchResult) != TextStyle.SearchResult && !braces.UseRoundRect)
                return fontStyle | braces.FontStyle;
            else return fontStyle;
        }

        /// <summary>
        /// Tells the run splitter whether a change of line style may stay inside the current run.
        /// </summary>
        protected virtual bool EqualLineStyles(IEditLineStyle style1, IEditLineStyle style2, StringItemInfo style, StringItemInfo oldStyle)
        {
            // The same line style object, including both null, never splits a run.
            if (style1 == style2) return true;

            TextStyle styleState = TextStyle.Default;
            TextStyle lineStyleState = TextStyle.Default;
            GetLexStyle(style, ref styleState);
            GetLexStyle(oldStyle, ref lineStyleState);
            // A differing line style is still tolerated when the new character or the run carries
            // OutlineSectionStart or CodeSnippet, so those runs are not cut by line-style
            // boundaries; AddTextFragment also skips line-style colors for them.
            return !((styleState & TextStyle.OutlineSectionStart) == 0 &&
                (styleState & TextStyle.CodeSnippet) == 0 &&
                (lineStyleState & TextStyle.OutlineSectionStart) == 0) ||
                (lineStyleState & TextStyle.CodeSnippet) != 0;
        }

        protected virtual Pen GetWavePen(SD.Color color)
        {
            // Returns a clone of WarningPen; when its brush is a VisualBrush drawing a Path, that
            // path's stroke is set to the given color with alpha dropped.
            var result = editor.WarningPen.Clone();
            if (result.Brush is VisualBrush brush && brush.Visual is Path path)
            {
                path.Stroke = new SolidColorBrush(
                    System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
            }
            return result;
        }

        /// <summary>
        /// Returns the editor line style covering display position (pos, line), or null when none
        /// applies.
        /// </summary>
        protected IEditLineStyle GetLineStyleAt(int line, int pos, IList<ILineStyle> styles)
        {
            ILineStyle result = null;
            if (styles.Count > 0)
            {
                // Style ranges are in source coordinates, so the display position is first mapped
                // to a source point.
                SD.Point pt = editor.DisplayLines.DisplayPointToPoint(pos, line);
                foreach (ILineStyle style in styles)
                {
                    // A style without a range covers its Line from Pos to the end of that line; a
                    // range covers from its start up to, not including, its end point.
                    SD.Point startPoint = style.Range != null ? style.Range.StartPoint : new SD.Point(style.Pos, style.Line);
                    SD.Point endPoint = style.Range != null ? style.Range.EndPoint : new SD.Point(int.MaxValue, style.Line);
                    if ((pt.Y > startPoint.Y || (pt.Y == startPoint.Y && pt.X >= startPoint.X)) &&
                        (pt.Y < endPoint.Y || (pt.Y == endPoint.Y && pt.X < endPoint.X)))
                    {
                        // The highest Priority wins and ties keep the earlier style; for example,
                        // A with priority 1 over the whole line and B with priority 2 from column
                        // 5 give B at column 7 and A at column 3.
                        result = result != null && result.Priority >= style.Priority ? result : style;
                    }
                }
                // The winner is resolved through its Index into editor.LineStyles; an index
                // outside that list yields null.
                if (result != null && result.Index >= 0 && result.Index < editor.LineStyles.Count)
                    return editor.LineStyles[result.Index];
            }
            return null;
        }

        protected virtual Pen GetWavePen(TextStyle style)
        {
            // Flags are checked in order error, warning, info; a state with none of them gets the
            // spelling color.
            if ((style & TextStyle.ErrorUnderline) != 0) return editor.ErrorUnderlinePen;
            else if ((style & TextStyle.WarningUnderline) != 0) return GetWavePen(SyntaxConsts.DefaultSyntaxWarningForeColor);
            else if ((style & TextStyle.InfoUnderline) != 0) return GetWavePen(SyntaxConsts.DefaultInfoForeColor);
            else return GetWavePen(editor.Spelling.SpellColor);
        }

        protected virtual Pen GetWavePen(SyntaxErrorType errorType)
        {
            // Any error type other than the three handled cases keeps the spelling color.
            SD.Color color = editor.Spelling.SpellColor;
            switch (errorType)
            {
                case SyntaxErrorType.Error:
                    return editor.ErrorUnderlinePen;
                case SyntaxErrorType.Warning:
                    color = SyntaxConsts.DefaultSyntaxWarningForeColor;
                    break;
                case SyntaxErrorType.Info:
                    color = SyntaxConsts.DefaultInfoForeColor;
                    break;
            }
            return GetWavePen(color);
        }

        protected virtual bool InSelection(int pos, int line, int left, int right)
        {
            // Half-open range: with left 2 and right 4, positions 2 and 3 are selected and 4 is
            // not.
            return left <= pos && right > pos;
        }

        protected bool EqualStates(TextStyle state1, TextStyle state2)
        {
            return state1 == state2;
        }

        private SD.Color GetFontColor(SD.Color color, TextStyle textStyle)
        {
            return editor.SyntaxPaint.GetFontColor(color, textStyle);
        }

        private SD.Color GetSelectionForeColor(SD.Color color)
        {
            // With UseColors the syntax color stays visible in the selection; otherwise every
            // selected character uses the single selection fore color.
            if (SelectionOptions.UseColors == (editor.Selection.Options & SelectionOptions.UseColors)) return color;
            return selForeColor;
        }

        private SD.Color GetBackColor(SD.Color color, TextStyle state)
        {
            // A matched brace drawn without a round rectangle takes the brace background when one
            // is set; otherwise the given color, or the editor default when it is empty.
            if ((state & TextStyle.BraceMatch) != 0 && !editor.Braces.UseRoundRect)
            {
                SD.Color bracesBack = editor.Braces.BackColor;
                if (bracesBack != SD.Color.Empty) return bracesBack;
            }
            return color != SD.Color.Empty ? color : editor.SyntaxPaint.GetBackColor(readOnly);
        }

        private void GetBackColor(SD.Color color, TextStyle state, ref SD.Color? backColor)
        {
            // Sets backColor only when there is something to set; a non-empty color is applied
            // after the brace color and so overrides it.
            if ((state & TextStyle.BraceMatch) != 0 && !editor.Braces.UseRoundRect)
            {
                SD.Color bracesBack = editor.Braces.BackColor;
                if (bracesBack != SD.Color.Empty) backColor = bracesBack;
            }
            if (color != SD.Color.Empty) backColor = color;
        }

        // Draw white spaces !!!!
        private bool EqualStyles(StringItemInfo style1, StringItemInfo style2, int index1, int index2, string s, bool useColors)
        {
            if (editor.Whitespace.Visible)
            {
                TextStyle textStyle1 = style1.TextStyle;
                TextStyle textStyle2 = style2.TextStyle;
                // index1 is the start of the current run and index2 the character being tested.
                if ((textStyle1 & TextStyle.Space) != 0 && (textStyle2 & TextStyle.Space) != 0 && s[index1] != s[index2]) return false;
            }
            return EqualStyles(style1, style2, useColors);
        }

        private double AddTextFragment(List<TextFragmentData> fragments, Point position, TextFragmentRenderingArgs args)
        {
            return AddTextFragment(fragments, position, args, string.Empty);
        }

        /// <summary>
        /// Resolves colors, font and decorations for one run, records its overlay rectangles, adds
        /// the fragment and returns its measured width.
        /// </summary>
        private double AddTextFragment(List<TextFragmentData> fragments, Point position, TextFragmentRenderingArgs args, string s)
        {
            TextStyle textStyle = TextStyle.Default;
            ILexStyle lexStyle = GetLexStyle(args.Style, ref textStyle);
            bool needHighlightLine = lineSeparator.NeedHighlightDisplayLine(Index);

            string fragment = s;
            // The fragment is the substring from StartCharIndex to EndCharIndex when both lie
            // inside the line; StartCharIndex 0 with EndCharIndex -1 means the whole line, and s
            // is used only when the range falls outside.
            if (args.StartCharIndex < args.Line.Length && args.EndCharIndex < args.Line.Length)
                fragment = args.StartCharIndex == 0 && args.EndCharIndex == -1 ? args.Line :
                args.Line.Substring(args.StartCharIndex, args.EndCharIndex - args.StartCharIndex + 1);

            SD.Color color;
            SD.Color? backColor = null;
            SD.FontStyle fontStyle = SD.FontStyle.Regular;
            // The editor background, or white if it is not a solid brush, is what a line style is
            // asked to blend its background against.
            SWM.Color windowColor = editor.Background is SWM.SolidColorBrush ? ((SWM.SolidColorBrush)editor.Background).Color :
                System.Windows.Media.Colors.White;
            SD.Color bkColor = SD.Color.FromArgb(windowColor.A, windowColor.R, windowColor.G, windowColor.B);

            if (lexStyle != null)
            {
                color = lexStyle.ForeColor;

                fontStyle = GetFontStyle(lexStyle.FontStyle, textStyle);
                // Selected text keeps no background of its own here; the selection rectangle drawn
                // in Render shows behind it.
                if (args.InSelection)
                {
                    color = GetSelectionForeColor(GetFontColor(lexStyle.ForeColor, textStyle));
                }
                else
                {
                    // A highlighted display line uses the separator's highlight colors when they
                    // are set, ahead of syntax colors.
                    if (needHighlightLine && lineSeparator.HighlightForeColor != SD.Color.Empty)
                        color = lineSeparator.HighlightForeColor;
                    else color = GetFontColor(lexStyle.ForeColor, textStyle);
                    if (needHighlightLine && lineSeparator.HighlightBackColor != SD.Color.Empty)
                        backColor = lineSeparator.HighlightBackColor;
                    else GetBackColor(lexStyle.BackColor != SD.Color.Empty ? lexStyle.BackColor :
                        editor.SyntaxPaint.GetBackColor(readOnly), textStyle, ref backColor);
                }
            }
            else
            {
                // transparent
                color = SD.Color.Black;
                // Characters without a lexer style take the editor foreground, or black when it is
                // not a solid brush.
                SWM.Color defColor = editor.Foreground is SWM.SolidColorBrush ? ((SWM.SolidColorBrush)editor.Foreground).Color :
                    System.Windows.Media.Colors.Black;
                if (args.InSelection)
                {
                    color = selForeColor;
                }
                else
                {
                    if (needHighlightLine && lineSeparator.HighlightForeColor != SD.Color.Empty)
                        color = lineSeparator.HighlightForeColor;
                    else color = GetFontColor(SD.Color.FromArgb(defColor.R, defColor.G, defColor.B), textStyle);
                    if (needHighlightLine && lineSeparator.HighlightBackColor != SD.Color.Empty)
                        backColor = lineSeparator.HighlightBackColor;
                    else
                    {
                        GetBackColor(editor.SyntaxPaint.GetBackColor(readOnly), textStyle, ref backColor);
                    }
                }
            }

            // A line style colors the run only when the run is not selected, has no lexer
            // background, and is not an outline-section start, snippet, reference or search
            // result.
            if (!args.InSelection && args.LineStyle != null &&
                (lexStyle == null || lexStyle.BackColor == SD.Color.Empty) &&
                (textStyle & TextStyle.OutlineSectionStart) == 0 && (textStyle & TextStyle.CodeSnippet) == 0 &&
                (textStyle & TextStyle.Reference) == 0 && (textStyle & TextStyle.SearchResult) == 0)
            {
                backColor = args.LineStyle.GetBackColor(bkColor);
                color = args.LineStyle.GetForeColor(color);
            }
            // The line highlight background is applied again so it beats a line style's
            // background.
            if (needHighlightLine && lineSeparator.HighlightBackColor != SD.Color.Empty)
                backColor = lineSeparator.HighlightBackColor;

            bool needsOutlineHighlight = editor.ActiveOutlineRange != null && editor.ActiveOutlineRange.Visible && args.LineIndex >= editor.ActiveOutlineRange.StartPoint.Y &&
                args.LineIndex <= editor.ActiveOutlineRange.EndPoint.Y;
            // The active outline area color is applied last and replaces every background chosen
            // above, selected runs included.
            if (needsOutlineHighlight)
                backColor = EditConsts.DefaultHighlightOutlineAreaColor;

            // The width is measured on the real fragment text, so whitespace symbols never change
            // the layout.
            double textWidth = editor.SyntaxPaint.StringWidth(fragment);

            string specialSymbolString = fragment;
            if (!args.IsSpecialSymbol && editor.Whitespace.Visible)
            {
                if (editor.Whitespace.SpaceSymbol != '\0' && (textStyle & TextStyle.Space) != 0)
                {
                    // Ideographic spaces get the long-space symbol and ordinary spaces the space
                    // symbol; a tab run becomes the tab symbol repeated once per character.
                    specialSymbolString = fragment.Replace('　', editor.Whitespace.LongSpaceSymbol).
                        Replace(' ', editor.Whitespace.SpaceSymbol);
                }
                else if (editor.Whitespace.TabSymbol != '\0' && (textStyle & TextStyle.Tab) != 0)
                {
                    specialSymbolString = new string(editor.Whitespace.TabSymbol, fragment.Length);
                }
            }

            bool hasButtons = (editor.Outlining.OutlineOptions & OutlineOptions.DrawButtons) != 0;
            // An outline-section start is boxed only when outline buttons are drawn; its text then
            // uses the outline section color.
            if ((textStyle & TextStyle.OutlineSectionStart) != 0 & hasButtons)
            {
                outlineSectionBounds = new Rect(position.X + 1, 0f, textWidth, editor.LineHeight);
                SWM.Color outlineTextColor = editor.OutlineSectionTextColor;
                color = SD.Color.FromArgb(outlineTextColor.A, outlineTextColor.R, outlineTextColor.G, outlineTextColor.B);
            }

            if ((textStyle & TextStyle.Reference) != 0)
            {
                // Each new reference or search-result fragment overwrites the rectangle, so only
                // the last one on the line is kept; snippets go into a list instead.
                referencesBounds = new Rect(position.X, 0f, textWidth, editor.LineHeight);
            }

            if ((textStyle & TextStyle.SearchResult) != 0)
            {
                searchResultsBounds = new Rect(position.X, 0f, textWidth, editor.LineHeight);
            }

            if ((textStyle & TextStyle.CodeSnippet) != 0)
            {
                Rect snippetHighlightBounds = new Rect(position.X, 0f, textWidth, editor.LineHeight);
                snippetHighlightBoundsList.Add(snippetHighlightBounds);
            }

            if ((textStyle & TextStyle.MisspelledWord) != 0)
            {
                // SyntaxError flags are cleared before choosing the pen, so the misspelling gets
                // the pen of the remaining underline flags.
                errorUnderlineBounds.Add(new Rect(position.X, editor.LineHeight, textWidth, 0), GetWavePen(textStyle & ~TextStyle.SyntaxError));
            }

            if ((textStyle & TextStyle.SyntaxError) != 0)
            {
                // A syntax error keeps its kind for the pen, and replaces the spelling underline of
                // a word that is also misspelled.
                errorUnderlineBounds[new Rect(position.X, editor.LineHeight, textWidth, 0)] = GetWavePen(textStyle);
            }

            // The content divider is decided once per line, on the first fragment for which the
            // parser reports this line as a divider.
            if ((lineSeparatorBounds is null) && editor.ContentDividersVisible && editor.Lexer is ISyntaxParser parser &&
                parser.IsContentDivider(args.LineIndex))
            {
                lineSeparatorBounds = new Rect(0, editor.LineHeight, 32000, 0);
            }

            int startCharIndex = args.StartCharIndex;
            int length;
            if (args.StartCharIndex == 0 && args.EndCharIndex == -1)
            {
                length = args.Line.Length;
            }
            else
            {
                length = args.EndCharIndex - args.StartCharIndex + 1;
            }

            // When no background was chosen, as for selected text, a lexer background still shows
            // on the fragment.
            if ((backColor is null) && (lexStyle != null) && (lexStyle.BackColor != SD.Color.Empty))
                backColor = lexStyle.BackColor;
            SolidColorBrush backColorBrush = null;
            if (backColor.HasValue)
            {
                backColorBrush = new SolidColorBrush(SWM.Color.FromRgb(backColor.Value.R, backColor.Value.G, backColor.Value.B));
            }

            Typeface typeFace = null;

            // A custom typeface is built only for bold or italic styles; bold and italic override
            // the editor's weight and style, and otherwise typeFace stays null.
            if (fontStyle != SD.FontStyle.Regular)
            {
                FontWeight fontWeight;
                if ((fontStyle & System.Drawing.FontStyle.Bold) != 0)
                    fontWeight = FontWeights.Bold;
                else fontWeight = editor.FontWeight;
                FontStyle typefaceStyle;
                if ((fontStyle & System.Drawing.FontStyle.Italic) != 0)
                    typefaceStyle = FontStyles.Italic;
                else typefaceStyle = editor.FontStyle;

                typeFace = new Typeface(editor.FontFamily, typefaceStyle, fontWeight,
                    editor.FontStretch);
            }
            TextFragmentData dataArgs = new TextFragmentData(startCharIndex, length,
                new SolidColorBrush(SWM.Color.FromRgb(color.R, color.G, color.B)),
                backColorBrush, specialSymbolString, typeFace);
            dataArgs.IsUnderline = (fontStyle & SD.FontStyle.Underline) != 0;
            dataArgs.IsStrikethrough = (fontStyle & SD.FontStyle.Strikeout) != 0;
            // Handlers receive the same TextFragmentData object that is added next, so their
            // changes to it are kept.
            editor.InvokeModifyTextDisplay(new ModifyTextDisplayEventArgs(args, dataArgs));
            fragments.Add(dataArgs);
            return textWidth;
        }

        private void UpdateSelectionBounds(double start, double end)
        {
            UpdateSelectionBounds(start, end, false);
        }

        /// <summary>
        /// The first call creates the rectangle; later calls keep its left edge and move its right
        /// edge, for example start 40 and end 90 give width 50, then end 130 gives width 90.
        /// </summary>
        private void UpdateSelectionBounds(double start, double end, bool afterLineEnd)
        {
            // Past the line end with SelectBeyondEol outside block mode, the right edge becomes
            // int.MaxValue so the selection runs to the far right.
            double adjustedEnd = (afterLineEnd && SelectionOptions.SelectBeyondEol == (editor.Selection.Options & SelectionOptions.SelectBeyondEol) &&
                editor.Selection.SelectionType != SelectionType.Block) ? int.MaxValue : end;
            if (selectionBounds is null)
                selectionBounds = new Rect(start, GetSelectionBoundsTop(), adjustedEnd - start, GetSelectionBoundsHeight());
            else selectionBounds = new Rect(selectionBounds.Value.Left, selectionBounds.Value.Top,
                    adjustedEnd - selectionBounds.Value.Left, selectionBounds.Value.Height);
        }

        private double GetSelectionBoundsTop() => 0;

        private double GetSelectionBoundsHeight() => editor.LineHeight;

        private void DrawSelectionBorder(DrawingContext drawingContext, Point pt1, Point pt2)
        {
            if (selPen != null && selectionBounds != null)
            {
                drawingContext.DrawLine(selPen, pt1, pt2);
            }
        }

        /// <summary>
        /// Draws one outline around a multi-line selection: side edges here, and top or bottom
        /// edges only where the neighboring line's selection does not cover.
        /// </summary>
        private void DrawSelectionBorder(DrawingContext drawingContext)
        {
            // Widths of 1 or less, such as the bar of an empty block selection, get no border.
            if (selPen != null && selectionBounds != null &&
                    selectionBounds.Value.Width > 1)
            {
                DrawSelectionBorder(drawingContext, new Point(selectionBounds.Value.TopLeft.X + 1,
                    selectionBounds.Value.TopLeft.Y), selectionBounds.Value.BottomLeft);
                DrawSelectionBorder(drawingContext, selectionBounds.Value.TopRight,
                    selectionBounds.Value.BottomRight);

                int selx1 = (int)selectionBounds.Value.Left;
                int selx2 = (int)selectionBounds.Value.Right;
                double bx1; double bx2;
                // Example: this line selected from 10 to 100 and the line above from 50 to 200
                // give a top edge from 10 to 50 and nothing on the right.
                if (GetSelectionBorder(this.Index - 1, out bx1, out bx2))
                {
                    if (bx1 > selx1)
                    {
                        bx1 = Math.Min(bx1, selx2);
                        DrawSelectionBorder(drawingContext, new Point(selx1, selectionBounds.Value.Top), new Point(
                            Math.Min(bx1, bx2), selectionBounds.Value.Top));
                    }
                    if (bx2 < selx2)
                        DrawSelectionBorder(drawingContext, new Point(bx2, selectionBounds.Value.Top), new Point(
                            selx2, selectionBounds.Value.Top));
                }
                else DrawSelectionBorder(drawingContext, new Point(selx1, selectionBounds.Value.Top), new Point(
                    selx2, selectionBounds.Value.Top));

                // The bottom edge mirrors the top, using the line below; when that line has no
                // selection the whole bottom edge is drawn.
                if (GetSelectionBorder(this.Index + 1, out bx1, out bx2))
                {
                    if (bx1 > selx1)
                        DrawSelectionBorder(drawingContext, new Point(selx1, selectionBounds.Value.Bottom), new Point(
                            bx1, selectionBounds.Value.Bottom));
                    if (bx2 < selx2)
                    {
                        bx2 = Math.Max(bx2, selx1);
                        DrawSelectionBorder(drawingContext, new Point(bx2, selectionBounds.Value.Bottom), new Point(
                            selx2, selectionBounds.Value.Bottom));
                    }
                }
                else DrawSelectionBorder(drawingContext, new Point(selx1, selectionBounds.Value.Bottom), new Point(
                    selx2, selectionBounds.Value.Bottom));
            }
        }

        /// <summary>
        /// Turns a selection column on display line index into an x coordinate; selectionRight
        /// picks rules for the right edge.
        /// </summary>
        private double GetSelectionBorder(int pos, int index, bool selectionRight)
        {
            int lineLength = editor.DisplayLines[index].Length;
            double left = 0;
            // int.MaxValue is the open end of a selection: it becomes int.MaxValue again under
            // SelectBeyondEol outside block mode, otherwise the full line width.
            if (pos == int.MaxValue)
            {
                if (SelectionOptions.SelectBeyondEol == (editor.Selection.Options & SelectionOptions.SelectBeyondEol) &&
                    editor.Selection.SelectionType != SelectionType.Block) return int.MaxValue;
                else left = editor.SyntaxPaint.MeasureLine(index, 0, lineLength);
            }
            else left = editor.SyntaxPaint.MeasureLine(index, 0, Math.Min(lineLength, pos));
            if (selectionRight)
            {
                if (pos >= lineLength)
                {
                    // In block mode each column past the end adds one wide space, for example
                    // length 10 and pos 13 give the width of 10 characters plus 3 wide spaces; an
                    // open end uses the content width.
                    if (editor.Selection.SelectionType == SelectionType.Block && pos > lineLength)
                    {
                        if (pos == int.MaxValue) left = editor.ContentArea.ActualWidth;
                        else left += (pos - lineLength) * editor.WideSpaceWidth;
                    }
                    else
                    {
                        // Outside block mode, the edge past the end grows by one wide space when
                        // the next line is also selected, or becomes int.MaxValue under
                        // SelectBeyondEol.
                        editor.Selection.GetSelectionForLine(index + 1, out _, out int to);
                        left += to > 0 && editor.Selection.SelectionType != SelectionType.Block ?
                            editor.WideSpaceWidth : 0;
                        left = SelectionOptions.SelectBeyondEol == (editor.Selection.Options & SelectionOptions.SelectBeyondEol)
                            && editor.Selection.SelectionType != SelectionType.Block ? int.MaxValue : left;
                    }
                }
                return left;
            }
            else return left + (pos > lineLength ? (pos - lineLength) * editor.WideSpaceWidth : 0);
        }

        /// <summary>
        /// Gives the selection's left and right x on a display line; returns false for an index
        /// outside the display lines, no selection there, or a width that is not positive.
        /// </summary>
        private bool GetSelectionBorder(int index, out double left, out double right)
        {
            left = 0; right = 0;
            if (index >= 0 && index < editor.DisplayLines.DisplayCount &&
                editor.Selection.GetSelectionForLine(index, out int from, out int to))
            {
                left = GetSelectionBorder(from, index, false);
                right = GetSelectionBorder(to, index, true);
                return right > left;
            }
            else return false;
        }

        /// <summary>
        /// Drawing order sets stacking: highlights, selection and underlines go under the text,
        /// line highlight, separators, boxes and the bookmark go over or after it.
        /// </summary>
        private void Render()
        {
            DrawingContext dc = this.RenderOpen();

            // highlight snippet
            if (snippetHighlightBoundsList.Count > 0 && editor.IsFocused)
            {
                foreach (Rect? bounds in snippetHighlightBoundsList)
                    dc.DrawRectangle(editor.CodeSnippetHighlightBrush, null, bounds.Value);
            }


            if (referencesBounds.HasValue && editor.IsFocused)
                dc.DrawRectangle(editor.ReferencesBrush, null, referencesBounds.Value);
            if (searchResultsBounds.HasValue && editor.IsFocused)
                dc.DrawRectangle(editor.SearchResultsBrush, null, searchResultsBounds.Value);

            if (selectionBounds.HasValue)
            {
                // colorize
                if (editor.IsFocused || (editor.Selection.Options & SelectionOptions.HideSelection) == 0)
                    dc.DrawRectangle(editor.IsFocused ? editor.SelectionBrush : editor.InactiveSelectionBrush,
                        null, selectionBounds.Value);
                DrawSelectionBorder(dc);
            }

            foreach (var pair in errorUnderlineBounds)
            {
                dc.DrawLine(pair.Value, pair.Key.Location, pair.Key.TopRight);
            }

            using TextFormatter formatter = TextFormatter.Create(SWM.TextOptions.GetTextFormattingMode(editor));
            int cp = 0;
            double x = 0;
            // Formats the source in consecutive lines from cp until the effective length is used,
            // placing each after the previous one; x ends at the right edge of the drawn text.
            while (cp < textSource.EffectiveLineLength)
            {
                FontRenderingProperties fontRenderingProperties = new FontRenderingProperties();
                fontRenderingProperties.FontSize = textSource.FontSize;
                fontRenderingProperties.Typeface = editor.ContentArea.TextView.CreateTypeface(editor);
                using (TextLine textLine = formatter.FormatLine(
                    textSource, cp, 32000,
                    new GenericTextParagraphProperties(fontRenderingProperties), null))
                {
                    // Text is offset down by half the line spacing.
                    textLine.Draw(dc, new Point(x, editor.LineSpacing / 2), InvertAxes.None);
                    x += textLine.Width;
                    cp += textLine.Length;
                }
            }

            if (lineHighlightBounds.HasValue)
            {
                // The highlight fill starts at the end of the text and runs to the width stored in
                // the bounds.
                Rect destinationRect = new Rect(x, 0, lineHighlightBounds.Value.Width - x, editor.LineHeight);
                dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Color.FromRgb(lineSeparator.HighlightBackColor.R,
                    lineSeparator.HighlightBackColor.G, lineSeparator.HighlightBackColor.B)), null, destinationRect);
            }

            if (outlineHighlightBounds.HasValue)
            {
                SolidColorBrush constantBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(
                    EditConsts.DefaultHighlightOutlineAreaColor.R, EditConsts.DefaultHighlightOutlineAreaColor.G,
                    EditConsts.DefaultHighlightOutlineAreaColor.B));
                TextFragmentData args = new TextFragmentData(-1, 0, null, constantBrush, string.Empty, null);
                editor.InvokeModifyTextDisplay(new ModifyTextDisplayEventArgs(null, args));
                Pen pen = new Pen(args.Background, 1 + editor.LineSpacing / 2);
                dc.DrawLine(pen, outlineHighlightBounds.Value.BottomLeft, outlineHighlightBounds.Value.BottomRight);
            }
            // The content divider and the separator line are not drawn when the outline highlight
            // line occupies the bottom edge.
            if (lineSeparatorBounds.HasValue && !outlineHighlightBounds.HasValue)
                dc.DrawLine(editor.ContentDividerPen, lineSeparatorBounds.Value.Location, lineSeparatorBounds.Value.TopRight);
            if (lineSeparateBounds.HasValue && !outlineHighlightBounds.HasValue)
            {
                dc.DrawLine(lineSeparatorPen, lineSeparateBounds.Value.BottomLeft, lineSeparateBounds.Value.BottomRight);
            }

            if (outlineSectionBounds.HasValue)
                dc.DrawRectangle(null, editor.OutlineSectionBoundsPen, outlineSectionBounds.Value);
            if (lineStyleBeyondEolBounds.HasValue && oldLineStyle != null)
            {
                // With InvertColors the fill beyond the line end uses the line style's fore color
                // instead of its back color.
                SD.Color color = (oldLineStyle.Options & LineStyleOptions.InvertColors) != 0 ? oldLineStyle.ForeColor : oldLineStyle.BackColor;
                dc.DrawRectangle(new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B)), null, lineStyleBeyondEolBounds.Value);
            }

            if (lineBookmarkBounds.HasValue)
            {
                // upper level
                Point firstPoint = new Point((int)lineBookmarkBounds.Value.Left, (int)lineBookmarkBounds.Value.Bottom);
                // A triangle with its base along the bottom of the bookmark box and its apex at
                // the top center, coordinates truncated to whole units.
                LineSegment[] lineSegmentArray = new LineSegment[2];
                lineSegmentArray[0] = new LineSegment(new Point((int)(lineBookmarkBounds.Value.Left + lineBookmarkBounds.Value.Width / 2), (int)lineBookmarkBounds.Value.Top), true);
                // lower right
                lineSegmentArray[1] = new LineSegment(new Point((int)lineBookmarkBounds.Value.Right, (int)lineBookmarkBounds.Value.Bottom), true);

                PathFigure figure = new PathFigure(firstPoint, lineSegmentArray, true);
                PathGeometry geometry = new PathGeometry(new[] { figure });
                dc.DrawGeometry(editor.LineBookmarksBrush, null, geometry);
            }
            // Closing the context commits the drawing to this visual.
            dc.Close();
        }
    }
}

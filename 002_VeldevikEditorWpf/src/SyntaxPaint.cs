/*
 * Measures how wide editor text is in WPF units and chooses colors for painting it. The
 * index-based MeasureLine overloads fetch a display line's text and per-character style entries
 * through GetString, then pass them to the nine-argument MeasureLine. That method splits the line
 * into runs of equal style and measures each run through MeasureTextFragment, StringWidth and
 * finally CharWidth. CharWidth lays out one character with a WPF TextFormatter and stores its
 * width in a per-character cache that OnFontFamilyChanged clears, together with the cached
 * monospace flag. A width or length of int.MaxValue acts as an "unlimited" marker that is returned
 * unchanged instead of being measured.
 */
namespace Veldevik.Editor.Wpf
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.TextFormatting;

    using Veldevik.Common;
    using Veldevik.Syntax;
    using Veldevik.Syntax.Lexer;

    public partial class SyntaxPaint : ISyntaxPaint
    {
        /// <summary>
        /// Owning editor; it supplies the font, the display lines, the lexer and the color settings
        /// read below.
        /// </summary>
        private TextEditor editor;
        private int lineSpace;
        /// <summary>
        /// Null means the monospace check has not run yet for the current font family.
        /// </summary>
        private bool? isFontMonospace;
        /// <summary>
        /// Created once in the constructor; both CharWidth overloads build their own local
        /// formatter instead.
        /// </summary>
        private TextFormatter formatter;
        /// <summary>
        /// Width of a single character keyed only by the character, so it holds only while the font
        /// family it was filled for stays in place.
        /// </summary>
        private Dictionary<char, double> characterWidthsCache = new Dictionary<char, double>();

        public SyntaxPaint(TextEditor editor)
        {
            this.editor = editor;

            this.formatter = TextFormatter.Create();
        }

        [Description("Gets or sets object that can make lexical analysis for the control's content.")]
        public virtual Veldevik.Syntax.Lexer.ILexer Lexer
        {
            get
            {
                return editor.Lexer;
            }
        }

        public bool IsFontMonospace
        {
            get
            {
                // The font check is done once and reused until OnFontFamilyChanged resets the flag
                // to null.
                if (isFontMonospace.HasValue)
                    return isFontMonospace.Value;

                isFontMonospace = OSUtils.IsFontMonospace(editor.FontFamily.ToString(), System.Drawing.FontStyle.Regular, 10);
                return isFontMonospace.Value;
            }
        }

        public double FontHeight
        {
            get
            {
                return 0;
            }
        }

        public virtual int LineSpace
        {
            get
            {
                return lineSpace;
            }

            set
            {
                lineSpace = value;
            }
        }

        public virtual System.Drawing.Color GetBackColor(bool readOnly)
        {
            System.Windows.Media.Color color;
            // Either the whole editor or the caller's context can ask for the read-only
            // background.
            if (editor.ReadOnly || readOnly)
            {
                color = editor.ReadonlyBackColor;
                // A color with all four channels zero is treated as unset, so Color.Empty is
                // returned instead and the caller keeps its own background.
                if (color.A != 0 || color.R != 0 || color.G != 0 || color.B != 0)
                    return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }

            return System.Drawing.Color.Empty;
        }

        public virtual System.Drawing.Color GetForeColor(bool readOnly)
        {
            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// Resets both cached font facts, then refills the width cache for a set of common
        /// characters.
        /// </summary>
        public void OnFontFamilyChanged()
        {
            isFontMonospace = null;
            characterWidthsCache.Clear();
            PreCacheProportionalFontWidths();
        }

        /// <summary>
        /// Width of len characters of display line index, starting at pos; nothing is counted
        /// against a width budget, but a len beyond the end of the text adds the width of spaces
        /// for the missing characters.
        /// </summary>
        public virtual double MeasureLine(int index, int pos, int len)
        {
            int dummyChars;
            string tmp = string.Empty;
            StringItemInfo[] colorData = null;

            GetString(index, ref tmp, ref colorData);

            return this.MeasureLine(
                tmp,
                colorData,
                pos,
                len,
                -1,
                out dummyChars,
                false,    // measureChars
                false,    // addSpace
                false);
        }

        public double CharWidth(char ch, int count)
        {
            // int.MaxValue means "to the end of the line" and is passed back as an unlimited width
            // rather than multiplied.
            if (count == int.MaxValue)
                return int.MaxValue;

            if (count > 0)
            {
                double width;

                // A miss measures the character once; later calls are one dictionary lookup and a
                // multiplication.
                if (!characterWidthsCache.TryGetValue(ch, out width))
                {
                    var fontRenderingProperties = new FontRenderingProperties();
                    fontRenderingProperties.FontSize = editor.FontSize;
                    fontRenderingProperties.Typeface = editor.ContentArea.TextView.CreateTypeface(editor);

                    // Uses the editor's own formatting mode so cached widths match how the text
                    // view renders, for example ideal or display-snapped layout.
                    using var formatter = TextFormatter.Create(TextOptions.GetTextFormattingMode(editor));
                    LineTextSource p = new LineTextSource(
                        new string(ch, 1), new TextFragmentData[]
                    {
                        new TextFragmentData(0, 1, null, null, null, null),
                    }, fontRenderingProperties.FontSize, fontRenderingProperties.Typeface);

                    // The 32000 wide paragraph keeps a single character from ever wrapping.
                    using (var line = formatter.FormatLine(
                        p, 0, 32000d, new GenericTextParagraphProperties(fontRenderingProperties), null))
                    {
                        // The width including trailing whitespace is taken so a space gets its
                        // real advance instead of zero.
                        width = line.WidthIncludingTrailingWhitespace;
                        characterWidthsCache.Add(ch, width);
                    }
                }

                return width * count;
            }

            return 0;
        }

        /// <summary>
        /// Counts how many characters of display line index fit into width from pos, returning them
        /// in chars; any width left past the end of the text is filled with spaces, which are
        /// counted as well.
        /// </summary>
        public virtual double MeasureLine(int index, int pos, int len, double width, out int chars, bool exact)
        {
            string tmp = string.Empty;
            StringItemInfo[] colorData = null;

            GetString(index, ref tmp, ref colorData);

            return this.MeasureLine(
                tmp,
                colorData,
                pos,
                len,
                width,
                out chars,
                true,     // measureChars
                true,     // addSpace
                exact);
        }

        public virtual double MeasureLine(string line, StringItemInfo[] colorData, int pos, int len)
        {
            int dummyChars;
            return this.MeasureLine(
                line,
                colorData,
                pos,
                len,
                -1,
                out dummyChars,
                false,   // measureChars
                false,   // addSpace
                false);
        }

        /// <summary>
        /// Inverse of CharWidth(ch, count): how many copies of ch fit into width, returned in
        /// count, with their total width as the result.
        /// </summary>
        public double CharWidth(char ch, double width, out int count, bool exact)
        {
            if (width == int.MaxValue)
            {
                count = int.MaxValue;
                return int.MaxValue;
            }

            count = 0;
            if (width > 0d)
            {
                double charWidth;

                if (!characterWidthsCache.TryGetValue(ch, out charWidth))
                {
                    var fontRenderingProperties = new FontRenderingProperties();
                    fontRenderingProperties.FontSize = editor.FontSize;
                    fontRenderingProperties.Typeface = editor.ContentArea.TextView.CreateTypeface(editor);

                    using var formatter = TextFormatter.Create(TextOptions.GetTextFormattingMode(editor));
                    LineTextSource p = new LineTextSource(
                        new string(ch, 1), new TextFragmentData[]
                    {
                        new TextFragmentData(0, 1, null, null, null, null),
                    }, fontRenderingProperties.FontSize, fontRenderingProperties.Typeface);

                    using (var line = formatter.FormatLine(
                        p, 0, 32000d, new GenericTextParagraphProperties(fontRenderingProperties), null))
                    {
                        charWidth = line.WidthIncludingTrailingWhitespace;
                        characterWidthsCache.Add(ch, charWidth);
                    }
                }

                // A zero-width character would make the division below undefined, so it yields a
                // count of 0.
                if (charWidth > 0)
                {
                    // Without exact, a copy that fits at least halfway past the border is also
                    // counted; for example, width 26 and charWidth 10 give count 2, then 26 - 30 =
                    // -4 is above -5, so count becomes 3 and 30 is returned, while width 25 leaves
                    // count at 2.
                    count = (int)(width / charWidth);
                    if (!exact)
                    {
                        width -= charWidth * (count + 1);
                        if (width > -charWidth / 2)
                            count++;
                    }

                    return count * charWidth;
                }
            }

            return 0;
        }

        public double StringWidth(string text)
        {
            return StringWidth(text, 0, text.Length);
        }

        /// <summary>
        /// Sums the isolated width of each character, so kerning and ligatures between neighbours
        /// are not taken into account.
        /// </summary>
        public double StringWidth(string text, int pos, int len)
        {
            if (len == 0)
                return 0;

            double width = 0;
            for (int i = pos; i < pos + len; i++)
            {
                width += CharWidth(text[i], 1);
            }

            return width;
        }

        /// <summary>
        /// Counts the characters from pos that fit into width; with exact false, the character that
        /// crosses the border is counted only when less than half of it sticks out.
        /// </summary>
        public double StringWidth(string text, int pos, int len, double width, out int count, bool exact)
        {
            count = 0;
            if (text == null)
                return 0;

            // A len of -1 means the rest of the string after pos.
            if (len == -1)
                len = text.Length - pos;

            if (width == int.MaxValue)
            {
                count = len;
                return int.MaxValue;
            }

            // Example with 10-unit characters and width 25: two characters leave 5, the third
            // drives it to -5, which is not above -5, so count stays 2.
            for (int i = pos; i < pos + len; i++)
            {
                double charWidth = CharWidth(text[i], 1);
                width -= charWidth;
                if (width < 0)
                {
                    if (!exact && width > -charWidth / 2)
                        count++;
                    break;
                }

                count++;
            }

            // The result is the measured width of the counted characters, not the budget that was
            // used up, so it can exceed width when a half-fitting character was counted.
            return StringWidth(text, pos, count);
        }

        /// <summary>
        /// Core measurement. Without measureChars it returns the width of len characters from pos,
        /// padding past the end of the text with spaces. With measureChars it fits characters into
        /// width and reports them in chars, and addSpace fills any leftover width with counted
        /// spaces.
        /// </summary>
        public virtual double MeasureLine(string line, StringItemInfo[] colorData, int pos, int len, double width, out int chars, bool measureChars, bool addSpace, bool exact)
        {
            chars = 0;
            if (measureChars)
            {
                if (width == int.MaxValue)
                {
                    chars = int.MaxValue;
                    return int.MaxValue;
                }

                if (len == int.MaxValue)
                    return int.MaxValue;
            }
            else
            {
                if (len == int.MaxValue)
                    return int.MaxValue;
            }

            // An empty line is measured as if it were all spaces, which lets positions past the
            // end of a line still map to a width.
            if (line == string.Empty)
            {
                if (!measureChars)
                    return CharWidth(' ', len);
                else
                    return CharWidth(' ', width, out chars, exact);
            }

            double res = 0;

            int fragTextLength;
            // A negative len takes everything after pos; a positive one is clipped to the text,
            // and the clipped-off part is added back as space width further down.
            int linelength = (len < 0) ? line.Length - pos : Math.Min(len, line.Length - pos);

            // The line is measured as one plain string when there is no style data, or when there
            // is no lexer and the font is monospace; otherwise it is split into runs of equal
            // style.
            if (!(this.NeedParse() || !this.IsFontMonospace) || colorData == null)
            {
                if (!measureChars)
                {
                    // A negative length measures the entire string
                    res = linelength < 0 ? StringWidth(line) : StringWidth(line, pos, linelength);

                    if (len > linelength)
                        res += CharWidth(' ', len - linelength);

                    return res;
                }
                else
                {
                    res = StringWidth(line, pos, linelength, width, out chars, exact);
                }
            }
            else
            {
                // The loop compares each character's style entry with that of the run in progress,
                // starting from the first entry of colorData.
                StringItemInfo lastStyle = colorData[0];
                StringItemInfo currentStyle = lastStyle;

                int currentStart = pos;

                for (int i = pos + 1; i < pos + linelength; ++i)
                {
                    currentStyle = colorData[i];
                    // Runs are split only when styles differ in more than color, since EqualStyles
                    // is called with useColors false and color does not change width.
                    if (!currentStyle.Equals(lastStyle) && !EqualStyles(lastStyle, currentStyle, false))
                    {
                        res += MeasureTextFragment(line, lastStyle, currentStart, i - 1, width - res, out fragTextLength, measureChars, exact);
                        chars += fragTextLength;
                        lastStyle = currentStyle;

                        // Once the budget is exceeded or a run did not fit completely, width is
                        // set to -1; that also skips the final run and the addSpace padding,
                        // because both test width against res.
                        if (measureChars && (width < res || fragTextLength < i - currentStart))
                        {
                            width = -1;
                            break;
                        }
                        currentStart = i;
                    }
                }

                // Measures the last run still open when the loop ends, as long as budget remains
                // or no budget is used.
                if (currentStart < pos + linelength && ((measureChars && width > res) || !measureChars))
                {
                    res += MeasureTextFragment(line, lastStyle, currentStart, pos + linelength - 1, width - res, out fragTextLength, measureChars, exact);
                    chars += fragTextLength;

                    if (measureChars && fragTextLength < (pos + linelength) - currentStart)
                        width = -1;
                }

                if (!measureChars)
                {
                    if (len > linelength)
                    {
                        // Text shorter than the requested length is padded with the width of
                        // spaces for the missing characters.
                        string str = new string(' ', len - linelength);
                        res += StringWidth(str, 0, len - linelength);
                    }
                }
            }

            if (measureChars && addSpace)
            {
                // Leftover budget past the end of the text is turned into spaces so callers get a
                // column position beyond the line's end.
                if (width > res)
                {
                    res += CharWidth(' ', width - res, out fragTextLength, exact);
                    chars += fragTextLength;
                }
            }

            return res;
        }

        public double MeasureLine(string line, StringItemInfo[] colorData, int pos, int len, double width, out int chars, bool exact)
        {
            return this.MeasureLine(
                line,
                colorData,
                pos,
                len,
                width,
                out chars,
                true,   // measureChars
                true,   // addSpace
                exact);
        }

        public virtual System.Drawing.FontStyle GetFontStyle(System.Drawing.FontStyle fontStyle, TextStyle textStyle)
        {
            return fontStyle;
        }

        /// <summary>
        /// Picks a paint color by priority: hypertext, whitespace marks, outlining, plain braces,
        /// then selection. Each step falls through when its configured color is Color.Empty, and
        /// the incoming color is returned if none applies.
        /// </summary>
        public virtual System.Drawing.Color GetFontColor(System.Drawing.Color color, TextStyle textStyle)
        {
            System.Drawing.Color res;

            if ((textStyle & TextStyle.HyperText) != 0)
            {
                res = editor.HyperText.UrlColor;
                if (res != System.Drawing.Color.Empty)
                    return res;
            }

            if ((textStyle & TextStyle.Whitespace) != 0 ||
                (textStyle & TextStyle.Whitespace2) != 0)
            {
                res = editor.Whitespace.SymbolColor;
                if (res != System.Drawing.Color.Empty)
                    return res;
            }

            if ((textStyle & TextStyle.Outlining) != 0)
            {
                res = editor.Outlining.OutlineColor;
                if (res != System.Drawing.Color.Empty)
                    return res;
            }

            // Brace coloring applies only to a brace that is neither a full BraceMatch nor a full
            // BraceErr, and only when braces are not drawn with a rounded rectangle.
            if ((textStyle & TextStyle.Brace) != 0 &&
                (textStyle & TextStyle.BraceMatch) != TextStyle.BraceMatch &&
                (textStyle & TextStyle.BraceErr) != TextStyle.BraceErr &&
                !editor.Braces.UseRoundRect)
            {
                res = editor.Braces.ForeColor;
                if (res != System.Drawing.Color.Empty)
                    return res;
            }

            if ((textStyle & TextStyle.Selection) != 0)
            {
                // Selected text keeps its own hue but is lightened halfway toward white.
                res = ChangeColorBrightness(color, 0.5f);
                if (res != System.Drawing.Color.Empty)
                    return res;
            }

            return color;
        }

        /// <summary>
        /// Two entries match when their resolved text states are equal and they share the same lex
        /// style, or both have one with the same font style and, if useColors is set, the same fore
        /// and back colors.
        /// </summary>
        public bool EqualStyles(StringItemInfo style1, StringItemInfo style2, bool useColors)
        {
            TextStyle state1 = TextStyle.Default;
            TextStyle state2 = TextStyle.Default;

            ILexStyle lexstyle1 = GetLexStyle(style1, ref state1);
            ILexStyle lexstyle2 = GetLexStyle(style2, ref state2);

            return EqualStates(state1, state2) &&
                (lexstyle1 == lexstyle2 ||
                (lexstyle1 != null && lexstyle2 != null &&
                lexstyle1.FontStyle == lexstyle2.FontStyle &&
                (!useColors || (lexstyle1.ForeColor == lexstyle2.ForeColor &&
                lexstyle1.BackColor == lexstyle2.BackColor))));
        }

        /// <summary>
        /// Every index-based MeasureLine overload gets its text and per-character style entries
        /// through this call.
        /// </summary>
        protected virtual void GetString(int index, ref string text, ref StringItemInfo[] colorData)
        {
            editor.DisplayLines.GetStringAndColorData(index, ref text, ref colorData);
        }

        protected virtual bool EqualStates(TextStyle state1, TextStyle state2)
        {
            return state1 == state2;
        }

        protected virtual void OnLexerChaged()
        {
        }

        /// <summary>
        /// True when the editor has a lexer; one of the inputs to the plain-or-split choice in
        /// MeasureLine.
        /// </summary>
        protected virtual bool NeedParse()
        {
            return this.Lexer != null;
        }

        /// <summary>
        /// Warms the width cache by measuring each character of a fixed list once through
        /// CharWidth.
        /// </summary>
        private void PreCacheProportionalFontWidths()
        {
            if (!this.IsFontMonospace)
                return;

            string commonCharacters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890+-.,?:;\"\'!@#$%^&*()_=/\\|~";
            for (int i = 0; i < commonCharacters.Length; i++)
            {
                CharWidth(commonCharacters[i], 1);
            }
        }

        /// <summary>
        /// Builds text run properties from the editor's typeface, font size, foreground brush and
        /// the current culture.
        /// </summary>
        private TextRunProperties CreateGlobalTextRunProperties()
        {
            return new GlobalTextRunProperties(
                editor.ContentArea.TextView.CreateTypeface(editor),
                editor.FontSize,
                (System.Windows.Media.Brush)editor.GetValue(System.Windows.Controls.Control.ForegroundProperty),
                CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// endChar is inclusive, so startChar 4 and endChar 7 measure 4 characters.
        /// </summary>
        private double MeasureTextFragment(string line, StringItemInfo style, int startChar, int endChar, double width, out int chars, bool measureChars, bool exact)
        {
            TextStyle txtStyle = TextStyle.Default;
            ILexStyle lexStyle = GetLexStyle(style, ref txtStyle);
            chars = 0;
            if (measureChars)
                return StringWidth(line, startChar, endChar - startChar + 1, width, out chars, exact);
            else
                return StringWidth(line, startChar, endChar - startChar + 1);
        }

        /// <summary>
        /// A negative factor scales each channel toward 0; a positive one moves it toward 255 by
        /// that fraction. With R 100, a factor of 0.5 gives 155 * 0.5 + 100 = 177.5, truncated to
        /// 177, and -0.25 gives 75; alpha is kept.
        /// </summary>
        private System.Drawing.Color ChangeColorBrightness(System.Drawing.Color color, float correctionFactor)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if (correctionFactor < 0)
            {
                correctionFactor = 1 + correctionFactor;
                red *= correctionFactor;
                green *= correctionFactor;
                blue *= correctionFactor;
            }
            else
            {
                red = (255 - red) * correctionFactor + red;
                green = (255 - green) * correctionFactor + green;
                blue = (255 - blue) * correctionFactor + blue;
            }

            return System.Drawing.Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
        }
    }
}

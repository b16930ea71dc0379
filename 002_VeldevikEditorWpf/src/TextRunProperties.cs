/*
 * Turns one mutable FontRenderingProperties into the run and paragraph properties that WPF's text
 * formatter reads. The run properties read that object on every get, so a change made to it after
 * construction shows in later formatting. The paragraph properties wrap one run-properties object
 * that they make once. GlobalTextRunProperties fills a new FontRenderingProperties from its
 * arguments and uses the culture it is given.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Veldevik.Editor.Wpf
{
    /// <summary>
    /// The font and colours of a run of text, as VisualLine, SyntaxPaint and LineTextSource set them.
    /// </summary>
    public class FontRenderingProperties
    {
        public Typeface Typeface { get; set; }

        public double FontSize { get; set; }

        public Brush TextColor { get; set; }

        public Brush BackgroundBrush { get; set; }

        /// <summary>
        /// Read-only and created with the object, so decorations are added to or removed from this
        /// one collection rather than replaced.
        /// </summary>
        public TextDecorationCollection TextDecorations { get; } = new TextDecorationCollection();
    }

    /// <summary>
    /// Text run properties taken from FontRenderingProperties.
    /// </summary>
    public class GenericTextRunProperties : TextRunProperties
    {
        readonly FontRenderingProperties properties;

        public GenericTextRunProperties(FontRenderingProperties properties)
        {
            this.properties = properties;
        }

        public override Typeface Typeface => properties.Typeface;

        public override double FontRenderingEmSize => properties.FontSize;

        public override double FontHintingEmSize => properties.FontSize;

        public override TextDecorationCollection TextDecorations => properties.TextDecorations;

        public override Brush ForegroundBrush => properties.TextColor;

        public override Brush BackgroundBrush => properties.BackgroundBrush;

        /// <summary>
        /// Takes the current UI culture at each read; GlobalTextRunProperties overrides this with a
        /// fixed culture.
        /// </summary>
        public override CultureInfo CultureInfo => CultureInfo.CurrentUICulture;

        public override TextEffectCollection TextEffects => null;
    }

    /// <summary>
    /// Paragraph properties of one unwrapped, left-to-right editor line, with default run
    /// properties from FontRenderingProperties.
    /// </summary>
    public class GenericTextParagraphProperties : TextParagraphProperties
    {
        readonly TextRunProperties defaultTextRunProperties;

        public GenericTextParagraphProperties(FontRenderingProperties properties)
        {
            // Made once here, and through it the paragraph keeps sharing the same
            // FontRenderingProperties.
            defaultTextRunProperties = new GenericTextRunProperties(properties);
        }

        public override FlowDirection FlowDirection => FlowDirection.LeftToRight;

        public override TextAlignment TextAlignment => TextAlignment.Left;

        /// <summary>
        /// Zero leaves the line height to be worked out from the font.
        /// </summary>
        public override double LineHeight => 0;

        public override bool FirstLineInParagraph => true;

        public override TextRunProperties DefaultTextRunProperties => defaultTextRunProperties;

        public override TextWrapping TextWrapping => TextWrapping.NoWrap;

        public override TextMarkerProperties TextMarkerProperties => null;

        public override double Indent => 0;
    }

    /// <summary>
    /// Text run properties of the editor as a whole: its typeface, size, foreground and culture.
    /// </summary>
    public class GlobalTextRunProperties : GenericTextRunProperties
    {
        readonly CultureInfo cultureInfo;

        /// <summary>
        /// BackgroundBrush is left null, so these runs get no background.
        /// </summary>
        public GlobalTextRunProperties(Typeface typeface, double fontSize, Brush foregroundBrush, CultureInfo cultureInfo)
            : base(new FontRenderingProperties { Typeface = typeface, FontSize = fontSize, TextColor = foregroundBrush })
        {
            this.cultureInfo = cultureInfo;
        }

        public override CultureInfo CultureInfo => cultureInfo;
    }
}

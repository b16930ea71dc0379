using System;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Linq;
using System.Globalization;

namespace Veldevik.Editor.Wpf {
	/// <summary>
	/// Supplies the layout engine with one styled run per fragment of a single editor line, plus
	/// the text before a position.
	/// </summary>
	internal class LineTextSource : TextSource {
		public LineTextSource(string line, TextFragmentData[] textFragments, double fontSize, Typeface typeface) {
			Line = line;
			TextFragments = textFragments;
			FontSize = fontSize;
			Typeface = typeface;
			// End of the furthest fragment, e.g. fragments (0,4) and (4,6) give 10. No fragments
			// give 0.
			EffectiveLineLength = textFragments.Length == 0 ? 0 : textFragments.Max(x => x.TextStartIndex + x.TextLength);
		}

		public string Line {get;set;}
		public Typeface Typeface { get; set; }
		public TextFragmentData[] TextFragments {get;set;}
		public double FontSize {get;set;}
		public int EffectiveLineLength {get;private set;}

		public override TextRun GetTextRun(int textSourceCharacterIndex) {
			if (textSourceCharacterIndex < 0)
				throw new ArgumentOutOfRangeException("textSourceCharacterIndex", "Value must be greater than 0.");
			if (textSourceCharacterIndex == int.MaxValue)
				return new TextEndOfParagraph(1);
			// Any index past the line's text ends the paragraph with a one-character marker.
			if (textSourceCharacterIndex >= Line.Length) {
				return new TextEndOfParagraph(1);
			}

			TextFragmentData fragment = null;
			foreach (var item in TextFragments) {
				// The first fragment in array order whose start is at or after the index is used,
				// so the order of TextFragments decides the run.
				if (item.TextStartIndex >= textSourceCharacterIndex) {
					fragment = item;
					break;
				}
			}
			if (fragment != null) {
				var properties = new FontRenderingProperties();
				properties.TextColor = fragment.Foreground;
				properties.FontSize = FontSize;
				// A fragment without its own typeface uses the one given for the whole line.
				properties.Typeface = fragment.Typeface ?? Typeface;
				if (fragment.IsUnderline)
					properties.TextDecorations.Add(System.Windows.TextDecorations.Underline);
				if (fragment.IsStrikethrough)
					properties.TextDecorations.Add(System.Windows.TextDecorations.Strikethrough);
				properties.BackgroundBrush = fragment.Background;
				var gp = new GenericTextRunProperties(properties);
				// Replacement text is drawn instead of the line's characters, and the run's length
				// is the replacement's length.
				if (fragment.OverrideText != null) {
					return new TextCharacters(fragment.OverrideText, 0, fragment.OverrideText.Length, gp);
				} else {
					// Run length counts from the requested index to the fragment's end, e.g. start
					// 4, length 6, index 4 gives 6 characters.
					return new TextCharacters(Line, textSourceCharacterIndex, fragment.TextLength - (textSourceCharacterIndex - fragment.TextStartIndex), gp);
				}
			}
			return new TextEndOfParagraph(1);
		}

		public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit) {
			TextFragmentData fragment = null;

			for (int i = 0; i < TextFragments.Length; i++) {
				var item = TextFragments[i];
				if (item.TextStartIndex >= textSourceCharacterIndexLimit) {
					// Takes the fragment before the first one that starts at or past the limit, or
					// that first one when it leads the array.
					if (i > 0)
						fragment = TextFragments[i - 1];
					else
						fragment = item;
					break;
				}
			}
			// No fragment reaches the limit, so an empty span is reported.
			if (fragment == null)
				return new TextSpan<CultureSpecificCharacterBufferRange>(0, null);

			var buf = new CharacterBufferRange(Line, fragment.TextStartIndex, fragment.TextLength);

			return new TextSpan<CultureSpecificCharacterBufferRange>(textSourceCharacterIndexLimit, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, buf));
		}
		public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex) {
			throw new Exception("The method or operation is not implemented.");
		}
	}

	public sealed class TextFragmentData {
		public TextFragmentData(int textStartIndex, int textLength, Brush foregroundColor, Brush backgroundColor, string overrideText,  Typeface typeface) {
			TextStartIndex = textStartIndex;
			TextLength = textLength;
			Foreground = foregroundColor;
			Background = backgroundColor;
			OverrideText = overrideText;
			Typeface = typeface;
		}
		
		public string OverrideText { get; set; }
		public int TextStartIndex { get; set; }
		public int TextLength { get; set; }
		public Brush Foreground { get; set; }
		public Brush Background { get; set; }
		public Typeface Typeface { get; set; }
		public bool IsUnderline { get; set; }
		public bool IsStrikethrough { get; set; }
	}
}

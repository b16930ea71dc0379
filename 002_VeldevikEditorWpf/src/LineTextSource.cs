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
				// The first fragment in array order that holds the index is used, e.g. index 5 in
				// the fragment starting at 4 with length 6.
				if (item.TextStartIndex <= textSourceCharacterIndex && textSourceCharacterIndex < item.TextStartIndex + item.TextLength) {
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
				// Replacement text is drawn instead of the line's characters, from the index's
				// offset in the fragment. The fragment's characters past a shorter replacement are
				// hidden.
				if (fragment.OverrideText != null) {
					int offset = textSourceCharacterIndex - fragment.TextStartIndex;
					if (offset >= fragment.OverrideText.Length)
						return new TextHidden(fragment.TextLength - offset);
					return new TextCharacters(fragment.OverrideText, offset, fragment.OverrideText.Length - offset, gp);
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
				// Takes the last fragment that starts before the limit.
				if (item.TextStartIndex < textSourceCharacterIndexLimit)
					fragment = item;
			}
			// No fragment starts before the limit, so an empty span is reported.
			if (fragment == null)
				return new TextSpan<CultureSpecificCharacterBufferRange>(0, null);

			// The span runs from the fragment's start to the limit, or to the fragment's end when
			// the limit lies past it.
			int length = Math.Min(textSourceCharacterIndexLimit, fragment.TextStartIndex + fragment.TextLength) - fragment.TextStartIndex;
			var buf = new CharacterBufferRange(Line, fragment.TextStartIndex, length);

			return new TextSpan<CultureSpecificCharacterBufferRange>(length, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentUICulture, buf));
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

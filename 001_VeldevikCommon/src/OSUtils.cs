using System.Drawing;
using System.Windows.Forms;

namespace Veldevik.Common
{
    public static class OSUtils
    {
        /// <summary>
        /// Whether every character of the font is as wide as every other: a narrow and a wide
        /// letter are measured at the given style and size.
        /// </summary>
        public static bool IsFontMonospace(string familyName, FontStyle style, float size)
        {
            using (var font = new Font(familyName, size, style))
            {
                var flags = TextFormatFlags.NoPadding;
                return TextRenderer.MeasureText("i", font, Size.Empty, flags).Width ==
                    TextRenderer.MeasureText("W", font, Size.Empty, flags).Width;
            }
        }
    }
}

// Stand-in for the maker's Veldevik.Common.Wpf library: colour helpers.
using System.Windows.Media;

namespace Veldevik.Common.Wpf
{
    public static class ColorHelper
    {
        /// <summary>
        /// An opaque colour from 0xRRGGBB.
        /// </summary>
        public static Color FromRgb(int rgb)
        {
            return Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }
    }
}

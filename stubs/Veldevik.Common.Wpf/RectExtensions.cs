// Stand-in for the maker's Veldevik.Common.Wpf library: Rect helpers.
using System.Windows;

namespace Veldevik.Common.Wpf
{
    public static class RectExtensions
    {
        public static Rect WithHeight(this Rect rect, double height)
        {
            return new Rect(rect.X, rect.Y, rect.Width, height);
        }

        public static Rect WithY(this Rect rect, double y)
        {
            return new Rect(rect.X, y, rect.Width, rect.Height);
        }
    }
}

/*
 * Wraps the keyed image cache with the single fixed key 0, so one normal and one high-DPI image
 * get the same selection and caching rules.
 */
using System;
using System.Drawing;

namespace Veldevik.Common
{
    public class DisplayScaledImage
    {
        DisplayScaledImagesByKey<int> image;

        public DisplayScaledImage(Func<Image> getImageFunc, Func<Image> getImageHighDpiFunc)
        {
            // Both lambdas ignore the key, because only key 0 is ever requested.
            image = new DisplayScaledImagesByKey<int>(
                (int _) => getImageFunc(),
                (int _) => getImageHighDpiFunc());
        }

        public Image ImageNotScaled
        {
            get
            {
                return image.GetImageNotScaled(0);
            }
        }

        public virtual Image Image
        {
            get
            {
                return image.GetImage(0);
            }
        }

        public void ClearCache()
        {
            image.ClearCache();
        }
    }
}

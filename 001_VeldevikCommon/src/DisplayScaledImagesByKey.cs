/*
 * Keyed version of the scaled image selection: for each key it picks a normal image, a DPI-scaled
 * copy of the normal image, or a high-DPI image drawn at 2x. Scaled copies are cached per key in
 * two dictionaries until ClearCache. Unlike the ImageList version, it does not compare counts.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Veldevik.Common
{
    public class DisplayScaledImagesByKey<TKey>
    {
        public delegate Image GetImageFunc(TKey key);

        GetImageFunc getImageFunc;
        GetImageFunc getImageHighDpiFunc;

        Dictionary<TKey, Image> imagesHighDpiScaled = new Dictionary<TKey, Image>();
        Dictionary<TKey, Image> imagesScaled = new Dictionary<TKey, Image>();

        public DisplayScaledImagesByKey(GetImageFunc getImageFunc, GetImageFunc getImageHighDpiFunc)
        {
            this.getImageFunc = getImageFunc;
            this.getImageHighDpiFunc = getImageHighDpiFunc;
        }

        public Image GetImageNotScaled(TKey key)
        {
            return GetImageEffective(key, false);
        }

        public virtual Image GetImage(TKey key)
        {
            return GetImageEffective(key, true);
        }

        public void ClearCache()
        {
            imagesScaled.Clear();
            imagesHighDpiScaled.Clear();
        }

        Image GetInputImage(TKey key)
        {
            return getImageFunc(key);
        }

        Image GetInputImageHighDpi(TKey key)
        {
            return getImageHighDpiFunc(key);
        }

        Image GetImageHighDpiScaled(TKey key)
        {
            Image result;
            // A null input image is never cached, so its source function is asked again on later
            // lookups and null is returned.
            if (!imagesHighDpiScaled.TryGetValue(key, out result))
            {
                var image = GetInputImageHighDpi(key);
                if (image != null)
                {
                    // Treats the source as drawn at 2x, so a 32x32 image at a 1.25 scale becomes
                    // 20x20.
                    result = DisplayScaling.CloneAndAutoScaleImage(
                        image,
                        2f);
                    imagesHighDpiScaled.Add(key, result);
                }
            }
            return result;
        }

        Image GetImageScaled(TKey key)
        {
            Image result;
            if (!imagesScaled.TryGetValue(key, out result))
            {
                var image = GetInputImage(key);
                if (image != null)
                {
                    result = DisplayScaling.CloneAndAutoScaleImage(image);
                    imagesScaled.Add(key, result);
                }
            }
            return result;
        }

        Image GetImageEffective(TKey key, bool scaled)
        {
            // Both source functions run on every lookup, even when the result comes from the
            // cache.
            var inputImage = GetInputImage(key);
            var inputImageHighDpi = GetInputImageHighDpi(key);

            // Without a high-DPI image, the DPI-scaled normal image is returned whether or not
            // scaling was requested.
            if (inputImage != null && inputImageHighDpi == null)
                return GetImageScaled(key);

            if (!DisplayScaling.NeedsScaling)
                return inputImage;

            // The scaled high-DPI image is built and cached even when the unscaled one is
            // requested.
            var result = GetImageHighDpiScaled(key);
            return scaled ? result : inputImageHighDpi;
        }
    }
}

/*
 * Chooses between a normal ImageList and a high-DPI ImageList drawn at twice the base size,
 * following the current DisplayScaling settings. Scaled clones are built lazily and cached until
 * ClearCache. The input functions are called again on every access, so the choice can change
 * between calls, but a cached clone stays in use until the cache is cleared.
 */
using System;
using System.Windows.Forms;

namespace Veldevik.Common
{
    public class DisplayScaledImages
    {
        Func<ImageList> getImagesFunc;
        Func<ImageList> getImagesHighDpiFunc;

        ImageList imagesHighDpiScaled;
        ImageList imagesScaled;

        public DisplayScaledImages(Func<ImageList> getImagesFunc, Func<ImageList> getImagesHighDpiFunc)
        {
            this.getImagesFunc = getImagesFunc;
            this.getImagesHighDpiFunc = getImagesHighDpiFunc;
        }

        public ImageList ImagesNotScaled
        {
            get { return GetImagesEffective(false); }
        }

        public virtual ImageList Images
        {
            get { return GetImagesEffective(true); }
        }

        ImageList InputImages
        {
            get { return getImagesFunc(); }
        }

        ImageList InputImagesHighDpi
        {
            get { return getImagesHighDpiFunc(); }
        }

        ImageList ImagesHighDpiScaled
        {
            get
            {
                if (imagesHighDpiScaled == null && InputImagesHighDpi != null)
                {
                    // The high-DPI list is treated as drawn at 2x, so at a 1.5 scale a 32-pixel
                    // list becomes 32 * 1.5 / 2 = 24 pixels.
                    imagesHighDpiScaled = DisplayScaling.CloneAndAutoScaleImageList(
                        InputImagesHighDpi,
                        2f);
                }
                return imagesHighDpiScaled;
            }
        }

        ImageList ImagesScaled
        {
            get
            {
                if (imagesScaled == null)
                    imagesScaled = DisplayScaling.CloneAndAutoScaleImageList(InputImages);

                return imagesScaled;
            }
        }

        public void ClearCache()
        {
            imagesScaled = null;
            imagesHighDpiScaled = null;
        }

        ImageList GetImagesEffective(bool scaled)
        {
            // With no high-DPI list, or with one whose image count differs, the normal list is
            // scaled by the DPI factor. This happens even when the unscaled images are asked for.
            if (InputImages != null && InputImagesHighDpi == null)
                return ImagesScaled;

            if (InputImages != null && InputImagesHighDpi != null && InputImages.Images.Count != InputImagesHighDpi.Images.Count)
                return ImagesScaled;

            // At a scale of 1, the normal list is returned as is.
            if (!DisplayScaling.NeedsScaling)
                return InputImages;

            // The unscaled request gets the raw 2x list.
            return scaled ? ImagesHighDpiScaled : InputImagesHighDpi;
        }
    }
}

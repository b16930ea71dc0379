/*
 * Static display scaling helpers that multiply sizes, paddings and images by the effective DPI
 * scale of a shared settings object. When no settings object has been assigned, a default one is
 * created on first read. Each overload without scaleFrom respects AutoScalingEnabled. Each
 * scaleFrom overload always applies the scale and divides by scaleFrom, which serves images drawn
 * at a larger base scale.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Veldevik.Common
{
    public static class DisplayScaling
    {
        static DisplayScalingSettings settings;

        public static DisplayScalingSettings Settings
        {
            get
            {
                if (settings == null)
                    settings = new DisplayScalingSettings(true, null);
                return settings;
            }

            set
            {
                settings = value;
            }
        }

        public static bool NeedsScaling
        {
            // The 0.001 tolerance treats a scale such as 1.0004 as needing no scaling.
            get { return Math.Abs(DisplayScaling.Settings.EffectiveDpiScale - 1.0f) > 0.001; }
        }

        public static int AutoScale(int value)
        {
            if (Settings.AutoScalingEnabled)
                return (int)(value * Settings.EffectiveDpiScale);
            return value;
        }

        public static int AutoScale(int value, float scaleFrom)
        {
            // Ignores AutoScalingEnabled and truncates, so 32 at a scale of 1.5 from 2 gives 24.
            return (int)(value * Settings.EffectiveDpiScale / scaleFrom);
        }

        public static float AutoScale(float value)
        {
            if (Settings.AutoScalingEnabled)
                return value * Settings.EffectiveDpiScale;
            return value;
        }

        public static float AutoScale(float value, float scaleFrom)
        {
            return value * Settings.EffectiveDpiScale / scaleFrom;
        }

        public static Size AutoScale(Size value)
        {
            return new Size(AutoScale(value.Width),
                            AutoScale(value.Height));
        }

        public static Size AutoScale(Size value, float scaleFrom)
        {
            return new Size(AutoScale(value.Width, scaleFrom),
                            AutoScale(value.Height, scaleFrom));
        }

        public static Padding AutoScale(Padding value)
        {
            return new Padding(AutoScale(value.Left), AutoScale(value.Top), AutoScale(value.Right), AutoScale(value.Bottom));
        }

        public static Padding AutoScale(Padding value, float scaleFrom)
        {
            return new Padding(AutoScale(value.Left, scaleFrom), AutoScale(value.Top, scaleFrom), AutoScale(value.Right, scaleFrom), AutoScale(value.Bottom, scaleFrom));
        }

        public static ImageList CloneAndAutoScaleImageList(ImageList images)
        {
            return CloneAndScaleImageList(images, AutoScale(images.ImageSize));
        }

        public static ImageList CloneAndAutoScaleImageList(ImageList images, float scaleFrom)
        {
            return CloneAndScaleImageList(images, AutoScale(images.ImageSize, scaleFrom));
        }

        public static Image CloneAndAutoScaleImage(Image image)
        {
            return CloneAndScaleImage(image, AutoScale(image.Size));
        }

        public static Image CloneAndAutoScaleImage(Image image, float scaleFrom)
        {
            return CloneAndScaleImage(image, AutoScale(image.Size, scaleFrom));
        }

        static Image CloneAndScaleImage(Image image, Size newSize)
        {
            // Draws the source stretched into a new bitmap of the target size and leaves the
            // source unchanged.
            return new Bitmap(image, newSize);
        }

        static ImageList CloneAndScaleImageList(ImageList images, Size newSize)
        {
            var result = new ImageList();
            // The images go into a new list, and the target size is set after they are added; the
            // source list is not modified.
            result.Images.AddRange(images.Images.Cast<Image>().ToArray());
            result.ImageSize = newSize;
            return result;
        }
    }
}

/*
 * Tests for holders that pick a normal or a high-DPI image, or image list, by the process-wide
 * DisplayScaling scale, scale it and cache the result. Each test sets the scale itself, and
 * Dispose resets Settings to null so the next test starts from the defaults. The images are 16 and
 * 32 pixels square, so a scale of 2 is where the high-DPI one fits without resizing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Veldevik.Common.Tests
{
    public class DisplayScaledImagesTests : IDisposable
    {
        readonly Bitmap normal = new Bitmap(16, 16);
        readonly Bitmap highDpi = new Bitmap(32, 32);

        public void Dispose()
        {
            DisplayScaling.Settings = null;
        }

        static void SetScale(float scale)
        {
            DisplayScaling.Settings = new DisplayScalingSettings(true, scale);
        }

        [Fact]
        public void ByKeyWithoutHighDpiScalesAndCachesTheNormalImage()
        {
            SetScale(1f);
            int calls = 0;
            // The key factory yields an image only for "a". With no high-DPI image, even scale 1
            // gives a scaled copy rather than the input.
            var images = new DisplayScaledImagesByKey<string>(key => { calls++; return key == "a" ? normal : null; }, key => null);

            var first = images.GetImage("a");
            Assert.NotSame(normal, first);
            Assert.Equal(new Size(16, 16), first.Size);
            Assert.Same(first, images.GetImage("a"));
            Assert.Equal(3, calls);
            // A key with no image gives null instead of throwing.
            Assert.Null(images.GetImage("b"));

            images.ClearCache();
            Assert.NotSame(first, images.GetImage("a"));

            // The scale is read again only after ClearCache; at 2 the 16-pixel image becomes 32.
            SetScale(2f);
            images.ClearCache();
            Assert.Equal(new Size(32, 32), images.GetImage("a").Size);
        }

        [Fact]
        public void ByKeyAtScaleOneReturnsTheNormalInput()
        {
            SetScale(1f);
            var images = new DisplayScaledImagesByKey<int>(key => normal, key => highDpi);
            // When a high-DPI image exists, scale 1 returns the normal input itself.
            Assert.Same(normal, images.GetImage(1));
            Assert.Same(normal, images.GetImageNotScaled(1));
        }

        [Fact]
        public void ByKeyAtScaleTwoUsesTheHighDpiImage()
        {
            SetScale(2f);
            var images = new DisplayScaledImagesByKey<int>(key => normal, key => highDpi);
            // At scale 2 the 32-pixel high-DPI image keeps its size (it is not doubled to 64), but
            // it is still returned as a copy, which is cached.
            var scaled = images.GetImage(1);
            Assert.NotSame(highDpi, scaled);
            Assert.Equal(new Size(32, 32), scaled.Size);
            Assert.Same(scaled, images.GetImage(1));
            Assert.Same(highDpi, images.GetImageNotScaled(1));
        }

        [Fact]
        public void SingleImageChoosesLikeByKey()
        {
            SetScale(2f);
            var image = new DisplayScaledImage(() => normal, () => highDpi);
            Assert.Same(highDpi, image.ImageNotScaled);
            Assert.Equal(new Size(32, 32), image.Image.Size);

            var withoutHighDpi = new DisplayScaledImage(() => normal, () => null);
            // With no high-DPI image, the normal 16-pixel image is scaled up to 32.
            Assert.Equal(new Size(32, 32), withoutHighDpi.Image.Size);
        }

        static ImageList List(Image image, int count)
        {
            var list = new ImageList { ImageSize = image.Size };
            for (int i = 0; i < count; i++)
                list.Images.Add(image);
            return list;
        }

        [Fact]
        public void ImageListsChooseByScaleAndImageCount()
        {
            var normalList = List(normal, 2);
            var highDpiList = List(highDpi, 2);

            SetScale(1f);
            Assert.Same(normalList, new DisplayScaledImages(() => normalList, () => highDpiList).Images);
            var scaledOnly = new DisplayScaledImages(() => normalList, () => null);
            Assert.NotSame(normalList, scaledOnly.Images);
            Assert.Same(scaledOnly.Images, scaledOnly.Images);

            SetScale(2f);
            var images = new DisplayScaledImages(() => normalList, () => highDpiList);
            Assert.Same(highDpiList, images.ImagesNotScaled);
            Assert.Equal(new Size(32, 32), images.Images.ImageSize);

            // With a high-DPI list of a different length, the holder scales the two-image normal
            // list to 32 instead.
            var mismatched = new DisplayScaledImages(() => normalList, () => List(highDpi, 3));
            Assert.Equal(2, mismatched.Images.Images.Count);
            Assert.Equal(new Size(32, 32), mismatched.Images.ImageSize);

            var cached = images.Images;
            // ClearCache discards the built list, so the next read builds a new one.
            images.ClearCache();
            Assert.NotSame(cached, images.Images);
        }
    }
}

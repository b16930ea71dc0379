/*
 * Checks that an ImageList round-trips through a single strip bitmap. One test builds three solid
 * 16-pixel images, saves them with ImageListHelper as a strip file and reads the file back to
 * check its size and the colour of each tile. The other loads a strip embedded as a resource,
 * checks it is split into square images, and checks that a missing resource name gives null.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Veldevik.Common.Tests
{
    public class ImageListHelperTests
    {
        [Fact]
        public void SavesImagesSideBySide()
        {
            var list = new ImageList { ImageSize = new Size(16, 16) };
            foreach (var color in new[] { Color.Red, Color.Lime, Color.Blue })
            {
                var image = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(image))
                    g.Clear(color);
                list.Images.Add(image);
            }
            // A fresh GUID name keeps runs from overwriting each other's file in the shared temp
            // folder.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                ImageListHelper.SaveImageListAsStrip(list, fileName);
                using (var strip = new Bitmap(fileName))
                {
                    // Three 16-pixel-wide tiles placed side by side make a strip 48 by 16.
                    Assert.Equal(new Size(48, 16), strip.Size);
                    // Tiles start at x 0, 16 and 32, so x 8, 24 and 40 sample the centre of each
                    // tile.
                    Assert.Equal(Color.Red.ToArgb(), strip.GetPixel(8, 8).ToArgb());
                    Assert.Equal(Color.Lime.ToArgb(), strip.GetPixel(24, 8).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), strip.GetPixel(40, 8).ToArgb());
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no strip file is left in the temp folder.
                File.Delete(fileName);
            }
        }

        [Fact]
        public void LoadsAStripResourceAsSquareImages()
        {
            var list = ImageListHelper.LoadImageListFromStrip(typeof(ImageListHelperTests), "Strip.png");
            Assert.Equal(new Size(16, 16), list.ImageSize);
            Assert.Equal(3, list.Images.Count);
            // Index 1 and 2 being lime and blue shows the tiles keep their left-to-right order.
            Assert.Equal(Color.Lime.ToArgb(), ((Bitmap)list.Images[1]).GetPixel(8, 8).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)list.Images[2]).GetPixel(8, 8).ToArgb());

            // An unknown resource name gives null rather than an exception.
            Assert.Null(ImageListHelper.LoadImageListFromStrip(typeof(ImageListHelperTests), "Missing.png"));
        }
    }
}

/*
 * Saves an ImageList as one horizontal strip bitmap, and rebuilds an ImageList from a strip stored
 * as an embedded resource. Both directions assume square images whose side equals the strip
 * height.
 */
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using System;

namespace Veldevik.Common
{
    public static class ImageListHelper
    {
        public static void SaveImageListAsStrip(ImageList imageList, string fileName)
        {
            int count = imageList.Images.Count;
            // The height is also used as each cell's width, so non-square images overlap or leave
            // gaps.
            int size = imageList.ImageSize.Height;

            using (var bitmap = new Bitmap(count * size, size))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    int offset = 0;
                    foreach (Image image in imageList.Images)
                    {
                        g.DrawImageUnscaled(image, new Point(offset, 0));
                        offset += size;
                    }
                }
                bitmap.Save(fileName);
            }
        }

        public static ImageList LoadImageListFromStrip(System.Type resourceType, string resourceName)
        {
            using (Stream stream = resourceType.Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    Image image = Image.FromStream(stream);
                    
                    var result = new ImageList();
                    // A 64x16 strip yields four 16x16 images.
                    result.ImageSize = new Size(image.Height, image.Height);
                    result.Images.AddStrip(image); // Images should be rectangular to be scaled

                    return result;
                }
                // Returns null when the assembly has no resource with that name.
                return null;
            }
        }
    }
}

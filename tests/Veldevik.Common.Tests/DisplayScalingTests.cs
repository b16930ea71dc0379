/*
 * Tests for DisplayScaling's static helpers at a scale of 1.5, set in the constructor and reset to
 * null in Dispose. The assembly-wide switch turns off parallel runs for every test class,
 * DisplayScaledImagesTests included, since they all change the same Settings. A value given with a
 * source scale is first divided by that scale.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

// DisplayScaling.Settings is shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veldevik.Common.Tests
{
    public class DisplayScalingTests : IDisposable
    {
        public DisplayScalingTests()
        {
            DisplayScaling.Settings = new DisplayScalingSettings(true, 1.5f);
        }

        public void Dispose()
        {
            DisplayScaling.Settings = null;
        }

        [Fact]
        public void ScalesValuesSizesAndPaddings()
        {
            Assert.True(DisplayScaling.NeedsScaling);
            // 15 × 1.5 is 22.5, which the int overload brings to 22.
            Assert.Equal(22, DisplayScaling.AutoScale(15));
            Assert.Equal(15f, DisplayScaling.AutoScale(10f));
            Assert.Equal(new Size(15, 30), DisplayScaling.AutoScale(new Size(10, 20)));
            Assert.Equal(new Padding(3, 6, 9, 12), DisplayScaling.AutoScale(new Padding(2, 4, 6, 8)));
        }

        [Fact]
        public void ScaleFromConvertsFromTheSourceScale()
        {
            // From a source scale of 2: 40 / 2 × 1.5 = 30, and a 16-pixel image would become 12.
            Assert.Equal(30, DisplayScaling.AutoScale(40, 2f));
            Assert.Equal(7.5f, DisplayScaling.AutoScale(10f, 2f));
            Assert.Equal(new Size(15, 30), DisplayScaling.AutoScale(new Size(20, 40), 2f));
            Assert.Equal(new Padding(3, 6, 9, 12), DisplayScaling.AutoScale(new Padding(4, 8, 12, 16), 2f));
        }

        [Fact]
        public void AutoScalingOffKeepsValuesButNotScaleFrom()
        {
            DisplayScaling.Settings = new DisplayScalingSettings(false, 1.5f);
            Assert.Equal(15, DisplayScaling.AutoScale(15));
            Assert.Equal(10f, DisplayScaling.AutoScale(10f));
            Assert.Equal(new Padding(2, 4, 6, 8), DisplayScaling.AutoScale(new Padding(2, 4, 6, 8)));
            // With auto scaling off, the plain overloads return their input, but the source-scale
            // overload still converts to 1.5: 40 / 2 × 1.5 = 30.
            Assert.Equal(30, DisplayScaling.AutoScale(40, 2f));
        }

        [Fact]
        public void ScaleNearOneNeedsNoScaling()
        {
            // A scale this close to 1 counts as no scaling.
            DisplayScaling.Settings = new DisplayScalingSettings(true, 1.0005f);
            Assert.False(DisplayScaling.NeedsScaling);
        }

        [Fact]
        public void DefaultSettingsTakeTheScreenDpi()
        {
            // Setting null makes Settings fall back to defaults: enabled, at the screen's DPI over
            // 96.
            DisplayScaling.Settings = null;
            Assert.True(DisplayScaling.Settings.AutoScalingEnabled);
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
                Assert.Equal(g.DpiX / 96f, DisplayScaling.Settings.EffectiveDpiScale);
        }

        [Fact]
        public void ClonesImagesAndImageListsAtTheScale()
        {
            using (var image = new Bitmap(16, 16))
            {
                var scaled = DisplayScaling.CloneAndAutoScaleImage(image);
                Assert.NotSame(image, scaled);
                Assert.Equal(new Size(24, 24), scaled.Size);
                Assert.Equal(new Size(12, 12), DisplayScaling.CloneAndAutoScaleImage(image, 2f).Size);

                var list = new ImageList { ImageSize = new Size(16, 16) };
                list.Images.Add(image);
                var scaledList = DisplayScaling.CloneAndAutoScaleImageList(list);
                Assert.Equal(new Size(24, 24), scaledList.ImageSize);
                Assert.Single(scaledList.Images);
                Assert.Equal(new Size(12, 12), DisplayScaling.CloneAndAutoScaleImageList(list, 2f).ImageSize);
            }
        }
    }
}

using System.Windows.Forms;

namespace Veldevik.Common
{
    public static class DisplayScalingHelper
    {
        /// <summary>
        /// Replaces the image of each PictureBox among the control's children, at any depth, with
        /// a copy scaled to the display; at scale 1 nothing changes.
        /// </summary>
        public static void AdjustControlImagesDpiScale(Control control)
        {
            if (!DisplayScaling.NeedsScaling)
                return;

            foreach (Control child in control.Controls)
            {
                var pictureBox = child as PictureBox;
                if (pictureBox != null && pictureBox.Image != null)
                    pictureBox.Image = DisplayScaling.CloneAndAutoScaleImage(pictureBox.Image);
                AdjustControlImagesDpiScale(child);
            }
        }
    }
}

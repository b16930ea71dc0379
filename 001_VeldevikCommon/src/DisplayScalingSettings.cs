/*
 * Keeps the two settings given at construction and works out the scale from them. The screen's
 * scale is measured only when it is first needed and is then kept in screenDpiScale, so later
 * reads reuse it. AutoScalingEnabled plays no part in EffectiveDpiScale.
 */
using System;
using System.Drawing;

namespace Veldevik.Common
{
    /// <summary>
    /// Display scale settings read by DisplayScaling. Without an explicit scale the scale is the
    /// screen's DPI over 96.
    /// </summary>
    public class DisplayScalingSettings
    {
        bool autoScalingEnabled;
        float? dpiScale;
        /// <summary>
        /// Cache of the measured screen scale; it stays null until EffectiveDpiScale first needs
        /// it.
        /// </summary>
        float? screenDpiScale;

        public DisplayScalingSettings(bool autoScalingEnabled, float? dpiScale)
        {
            this.autoScalingEnabled = autoScalingEnabled;
            this.dpiScale = dpiScale;
        }

        public bool AutoScalingEnabled
        {
            get { return autoScalingEnabled; }
        }

        public float EffectiveDpiScale
        {
            get
            {
                if (dpiScale.HasValue)
                    return dpiScale.Value;
                if (screenDpiScale == null)
                {
                    // A Graphics made from window handle zero measures the whole screen; at 144
                    // DPI the scale is 144 / 96 = 1.5.
                    using (var g = Graphics.FromHwnd(IntPtr.Zero))
                        screenDpiScale = g.DpiX / 96f;
                }
                return screenDpiScale.Value;
            }
        }
    }
}

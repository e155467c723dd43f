/*
 * Reads primary-screen metrics: the work area from WPF system parameters, and the DPI from a
 * Graphics made for the desktop handle.
 */
using System;
using System.Drawing;
using System.Windows;

namespace Quadalor_Styles.Models
{
    /// <summary>
    /// The primary screen's working area and dots per inch.
    /// </summary>
    public static class PrimaryScreen
    {
        public static Rect WorkingArea => SystemParameters.WorkArea;

        public static float DpiX
        {
            get
            {
                // Each read creates and disposes a new Graphics, so the value is fetched every
                // time and never cached.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return graphics.DpiX;
                }
            }
        }

        public static float DpiY
        {
            get
            {
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return graphics.DpiY;
                }
            }
        }
    }
}

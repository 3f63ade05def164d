/*
 * Reads a window's logical and physical size from its device context and derives a display scaling
 * factor from them. Returns null when the handle is not a window.
 */
using System;
using System.Drawing;
using Global.WinApi;

namespace Global.Desktop
{
    public class DesktopHelper
    {
        public static DesktopParameters GetDesktopParameters(IntPtr desktopHandle)
        {
            if (!User32.IsWindow(desktopHandle))
            {
                return null;
            }
            
            using (Graphics graphics = Graphics.FromHwnd(desktopHandle))
            {
                var hdc = graphics.GetHdc();
                var width = Gdi32.GetDeviceCaps(hdc, 8);
                var physicalWidth = Gdi32.GetDeviceCaps(hdc, 118);
                var height = Gdi32.GetDeviceCaps(hdc, 10);
                var physicalHeight = Gdi32.GetDeviceCaps(hdc, 117);
                // Physical height over logical height, rounded to two places: 1620 over 1080 gives
                // 1.5. The division is done in double, so a zero height gives infinity or NaN
                // instead of throwing.
                var scalingFactor = Math.Round(Convert.ToDouble(physicalHeight) / height, 2);
                // The device context is released before the using block disposes the Graphics
                // object.
                graphics.ReleaseHdc(hdc);
                return new DesktopParameters
                {
                    ScalingFactor = scalingFactor,
                    Logical = new Size(width, height),
                    Physical = new Size(physicalWidth, physicalHeight)
                };
            }
        }
    }

    public class DesktopParameters
    {
        public double ScalingFactor { get; set; }
        public Size Logical { get; set; }
        public Size Physical { get; set; }
    }
}

/*
 * Keeps the primary screen's DPI, which is 96 until ReInit reads it, and scales icon sizes given
 * at 96 DPI by that DPI.
 */
using System;
using System.Drawing;

namespace JaldaRel
{
    /// <summary>
    /// DPI of the primary screen, for scaling images drawn at 96 DPI.
    /// </summary>
    internal static class PrimaryDPI
    {
        const int DEFAULT_DPI = 96;

        static int s_nDpiX = DEFAULT_DPI;
        static int s_nDpiY = DEFAULT_DPI;

        public static void ReInit()
        {
            using (var g = Graphics.FromHwnd(IntPtr.Zero))
            {
                s_nDpiX = (int)g.DpiX;
                s_nDpiY = (int)g.DpiY;
            }
        }

        public static Icon Scale(Icon icon, Size size)
        {
            // Integer math multiplies before it divides: a 16x16 size at 144 DPI gives 16*144/96 =
            // 24.
            return new Icon(icon, new Size(size.Width * s_nDpiX / DEFAULT_DPI, size.Height * s_nDpiY / DEFAULT_DPI));
        }
    }
}

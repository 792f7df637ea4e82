using System;
using System.Drawing;
using System.Windows;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// 字体度量计算器 - 用于精确计算字符尺寸
    /// </summary>
    public class FontMetricsCalculator
    {
        // 屏幕 DPI
        public const float DEFAULT_DPI = 96f;
        public const float POINTS_PER_INCH = 72f;

        // 获取当前系统的 DPI
        public static double GetDpi()
        {
            // Reads the screen DPI from a Graphics object for the null window handle.
            // dpiY is computed but not returned.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                double dpiX = g.DpiX;
                double dpiY = g.DpiY;
                return dpiX;  // 大多数情况下宽度 DPI 相关
            }
        }

        /// <summary>
        /// 计算字符的宽度
        /// </summary>
        public static float CalculateCharacterWidth(Font font)
        {
            // A Graphics object for the null window handle measures at screen resolution. It is
            // disposed on every call, so each measurement creates a new one.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                // MeasureString includes GDI+ padding, so the width is larger than the glyph's
                // advance. One "X" stands in for all characters.
                SizeF size = g.MeasureString("X", font); // 测量 "X"
                return size.Width;
            }
        }

        /// <summary>
        /// 计算单个字符的高度
        /// </summary>
        public static float CalculateCharacterHeight(Font font)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF size = g.MeasureString("X", font);
                return size.Height;
            }
        }

        /// <summary>
        /// 计算缩进距离换算为字符数
        /// </summary>
        public static double CalculateTextIndentInChars(double textIndentPoints, Font font)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF size = g.MeasureString("X", font);
                float charWidth = size.Width;

                // 缩进距离 / 每个字符宽度 = 字符数
                return (float)textIndentPoints * (DEFAULT_DPI / POINTS_PER_INCH) / charWidth;
            }
        }
        
        /// <summary>
        /// 字符数转换为点
        /// </summary>
        public static double CharsToPoints(double chars, Font font)
        {
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                SizeF size = g.MeasureString("X", font);
                float charWidth = size.Width;
                // This is the inverse of CalculateTextIndentInChars at the same fixed 96 DPI. For
                // example, 2 chars × 16px = 32px, which gives 24pt.
                return (float)(chars * charWidth) * (POINTS_PER_INCH / DEFAULT_DPI);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PrineDor.SDK.Devices;

namespace SDK.Tests
{
    /// <summary>Draws the test images at run time and hands out temp paths and a ScanDeviceLib.</summary>
    static class TestImages
    {
        public static string TempPath(string strExtension)
        {
            return Path.Combine(Path.GetTempPath(), "sdktest_" + Guid.NewGuid().ToString("N") + strExtension);
        }

        public static ScanDeviceLib Device(bool bAllowed, out string strLog)
        {
            strLog = TempPath(".log");
            return new ScanDeviceLib(strLog, bAllowed, bAllowed);
        }

        /// <summary>Writes black text items (text, x, y, size in pixels) on white to a PNG, and returns its path.</summary>
        public static string DrawText(int nWidth, int nHeight, params (string Text, int X, int Y, int Size)[] items)
        {
            string strPath = TempPath(".png");
            using (Bitmap bmp = new Bitmap(nWidth, nHeight))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                foreach (var item in items)
                {
                    using (Font font = new Font(FontFamily.GenericSansSerif, item.Size, FontStyle.Bold, GraphicsUnit.Pixel))
                    {
                        g.DrawString(item.Text, font, Brushes.Black, item.X, item.Y);
                    }
                }
                bmp.Save(strPath, ImageFormat.Png);
            }
            return strPath;
        }
    }
}

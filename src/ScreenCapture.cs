using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace RunMemtest
{
    /// <summary>
    /// Saves pictures of the primary screen.
    /// </summary>
    public class ScreenCapture
    {
        /// <summary>
        /// Unless PrtScByPass is set, saves the primary screen as a new PNG in sPath, named from
        /// the date and time, and creates the folder where it is missing.
        /// </summary>
        public static void PrtSc(bool PrtScByPass, string sPath)
        {
            if (PrtScByPass)
                return;

            Directory.CreateDirectory(sPath);
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                }
                bitmap.Save(Path.Combine(sPath, DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png"), ImageFormat.Png);
            }
        }
    }
}

using System.Drawing;

namespace LanvaTo.Classes
{
    public static class HelperMethods
    {
        /// <summary>
        /// A bitmap of the primary screen; safe to call from a worker thread.
        /// </summary>
        public static Bitmap GetScreenSnapshot()
        {
            Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            return bmp;
        }
    }
}

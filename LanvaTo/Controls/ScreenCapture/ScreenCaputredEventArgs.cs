using System;
using System.Windows.Media.Imaging;

namespace LanvaTo.Controls.ScreenCapture
{
    /// <summary>
    /// 屏幕捕获描述的事件参数.
    /// </summary>
    public class ScreenCaputredEventArgs : EventArgs
    {
        /// <summary>
        /// 屏幕截图.
        /// </summary>
        public BitmapSource Bmp { get; private set; }

        /// <summary>
        /// 屏幕捕获描述的事件参数构造函数.
        /// </summary>
        /// <param name="bmp">屏幕截图.</param>
        public ScreenCaputredEventArgs(BitmapSource bmp)
        {
            // The screenshot is set only here; the private setter keeps listeners from replacing
            // it.
            Bmp = bmp;
        }
    }
}

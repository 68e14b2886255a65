using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace LanvaTo.Classes
{
    /// <summary>
    /// A message box with the program's title that closes itself after the given time.
    /// </summary>
    public class AutoClosingMessageBox
    {
        private Timer _timeoutTimer;
        private string _caption;

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private AutoClosingMessageBox(string text, MessageBoxButton buttons, int timeout)
        {
            _caption = CommonData.msgTitle;
            // One shot: it fires once after timeout milliseconds, since the period is
            // Timeout.Infinite.
            _timeoutTimer = new Timer(OnTimerElapsed, null, timeout, Timeout.Infinite);
            // Show blocks until the box closes, by hand or by the timer. The timer is disposed
            // either way.
            using (_timeoutTimer)
            {
                MessageBox.Show(text, _caption, buttons);
            }
        }

        public static void Show(string text, MessageBoxButton buttons, int timeout)
        {
            new AutoClosingMessageBox(text, buttons, timeout);
        }

        private void OnTimerElapsed(object state)
        {
            // "#32770" is the window class of a system dialog box.
            const uint WM_CLOSE = 0x0010;
            // Matched by window class and caption only, so the first dialog with the program's
            // title is the one closed.
            IntPtr mbWnd = FindWindow("#32770", _caption);
            if (mbWnd != IntPtr.Zero)
            {
                SendMessage(mbWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
            _timeoutTimer.Dispose();
        }
    }
}

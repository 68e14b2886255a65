/*
 * Gathers static helpers used by the selection UI: Win32 imports for finding windows, posting
 * messages and reading the cursor, a lookup from a sound code to a relative audio path, starting
 * and closing an external keyboard program, and a bounds hit test for visuals. Nothing here holds
 * state beyond fixed path strings, so each member can be called on its own in any order.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace WiSelection
{
    //The App Configuration
    public class AppConfig
    {
        #region Keyboard Windows OPER

        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(
                    IntPtr hWnd,      // handle to destination window
                    UInt32 Msg,       // message
                    IntPtr wParam,  // first message parameter
                    IntPtr lParam   // second message parameter
        );

        /// <summary>
        /// Sequential layout keeps X then Y as two 32-bit ints, matching the Win32 POINT that
        /// GetCursorPos fills in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        #endregion
        #region Sounds

        private static string do_random = "Audios/dorandom.wav";

        private static string do_ready = "Audios/ready.wav";

        private static string do_confirm = "Audios/stop.wav";

        /// <summary>
        /// Maps 0 to the random sound, 1 to the confirm sound and 2 to the ready sound; any other
        /// code returns an empty string.
        /// </summary>
        public static String GetRandomSelectionAudio(int type)
        {
            String resource = "";
            switch (type)
            {
                case 0:
                    resource = do_random;
                    break;
                case 1:
                    resource = do_confirm;
                    break;
                case 2:
                    resource = do_ready;
                    break;
            }

            return resource;
        }
        #endregion

        #region Keyboard
        public static string TabTip_Class_Name = "IPTip_Main_Window";

        public static string TabTip_Keyboard_Path = "C:\\Program Files\\Common Files\\Microsoft Shared\\ink\\TabTip.exe";

        /// <summary>
        /// Starts the program at appPath only when that file exists; a missing file does nothing
        /// and raises no error.
        /// </summary>
        public static void ShowKeyboardWindow(string classid , string appPath)
        {
            if (File.Exists(appPath))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo { FileName = appPath };
                Process.Start(startInfo);
            }
        }

        public static void CloseKeyboardWindow(string className)
        {
            var hwnd = FindWindow(className, string.Empty);
            if (hwnd != IntPtr.Zero)
            {
                // Posting WM_SYSCOMMAND with SC_CLOSE asks the window to close as its system menu
                // would, and PostMessage returns without waiting for it.
                uint WM_SYSCOMMAND = 274;
                var SC_CLOSE = new IntPtr(61536);
                PostMessage(hwnd, WM_SYSCOMMAND, SC_CLOSE, IntPtr.Zero);
            }
        }
        #endregion
        #region mouse over 
        /// <summary>
        /// Descendant bounds are in the target's own coordinates, so mousePos must be relative to
        /// target; a target that renders nothing has empty bounds and never contains the point.
        /// </summary>
        public static bool IsRSMouseOverTarget(Visual target, Point mousePos)
        {
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            return bounds.Contains(mousePos);
        }
        #endregion
    }
}

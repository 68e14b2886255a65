/*
 * Groups static helpers for the on-screen touch keyboard and for product details. Win32 imports
 * and accessors give the keyboard's window class and executable path. Showing the keyboard starts
 * its executable only if the file exists, and closing it finds its top-level window by class name
 * and asks it to close. A separate lookup fills a CProductInfo for a numeric product index.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Media;
using Microsoft.Win32;
using System.Windows.Threading;

namespace LanvaTo.Classes
{
    class Common
    {
        /* -----Screen Keyboard Parameters----- */
        private static string TabTip_Class_Name = "IPTip_Main_Window";
        private static string TabTip_Keyboard_Path = @"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe";

        [DllImport("User32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
        [DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern ushort GlobalAddAtom(String atom);

        public static string GetTabTipClassName()
        {
            return TabTip_Class_Name;
        }

        public static string GetTabTipKeyboardPath()
        {
            return TabTip_Keyboard_Path;
        }
                
        public static void ShowKeyboardWindow(string classid,string appPath)
        {
            // A missing executable is skipped without raising an error.
            if (File.Exists(appPath) == true)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo() { FileName = appPath });
            }
        }

        public static void CloseKeyboardWindow(string appClassName)
        {
            IntPtr wkeyboard = Common.FindWindow(appClassName, "");
            if (wkeyboard != IntPtr.Zero)
            {
                const uint WM_SYSCOMMAND = 0x0112;
                IntPtr SC_CLOSE = new IntPtr(0xF060);
                // PostMessage queues the WM_SYSCOMMAND/SC_CLOSE request and returns without
                // waiting, so the keyboard may still be on screen when this method returns.
                Common.PostMessage(wkeyboard, WM_SYSCOMMAND, SC_CLOSE, IntPtr.Zero);
            }
        }
        
        public static CProductInfo GetCurrentProduct(int index)
        {
            CProductInfo info = new CProductInfo();

            // Only indexes 0 and 1 fill the fields. Any other index returns a CProductInfo with
            // whatever defaults its constructor sets.
            switch (index)
            {
                case 0:   //Teaching Basic
                    {
                        info.AppKeyContainer = "DorvoRa_eMarker_Pad_10-Wx_KeyContainer";
                        info.SNKey = 15;
                        info.ProductName = "WiTeaching Basic";
                        info.ProductVersion = "v1.00";
                        info.ProjectName = "DorvoRa eMarker Pad 10-Wx";
                        info.ProjectVersion = "v1.00";
                    } break;
                case 1:
                    {
                        info.AppKeyContainer = "LanvaTo_10-Wm_KeyContainer";
                        info.SNKey = 15;
                        info.ProductName = "DorvoRa Teacher Pad";
                        info.ProductVersion = "v1.00";
                        info.ProjectName = "DorvoRa Teacher Pad 10-Wm";
                        info.ProjectVersion = "v1.00";
                    } break;
            }

            return info;
        }
    }
}

using System;
using System.IO;

namespace LanvaTo.Classes
{
    /// <summary>
    /// Values shared by every screen: edition, message-box title, settings file and the
    /// keyboard helpers.
    /// </summary>
    public static class CommonData
    {
        public static int AppMode;
        // App turns the quit prompt off once the licence check fails or the user confirms.
        public static bool bShowAlert = true;
        public static bool bShowKeyboard = false;
        public static string msgTitle = "";

        // Edition names from the product table: 0 is the eMark edition, 1 the pad edition.
        public static string AP_Name = Common.GetCurrentProduct(1).ProductName;
        public static string AP_Version = Common.GetCurrentProduct(1).ProductVersion;
        public static string AP_Emark_Name = Common.GetCurrentProduct(0).ProductName;
        public static string AP_Emark_Version = Common.GetCurrentProduct(0).ProductVersion;

        public static string DorvoRaPad_XML_File = "DorvoRaPad.xml";

        // 0: no count chosen yet, SetRandom starts empty.
        public static int randomVal;
        // Defaults within the 3~300 range SetCountDown accepts.
        public static int countDownVal = 10;
        public static int countDownMin = 3;
        public static int countDownMax = 300;

        /// <summary>
        /// The program's data folder under the user's application data, created on use, without
        /// a trailing separator.
        /// </summary>
        public static string GetSaveDataDirectory()
        {
            string strDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorvoRa Pad");
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            return strDir;
        }

        public static void ShowAppWindow(string strClassName, string strAppPath)
        {
            Common.ShowKeyboardWindow(strClassName, strAppPath);
        }

        public static void CloseKeyboardWindow()
        {
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
        }
    }
}

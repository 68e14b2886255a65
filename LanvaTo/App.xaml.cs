/*
 * Sets the resource culture from the user's UI culture, then loads the product details for the
 * current mode and initializes the WiReg registration utility, all in the constructor. On startup
 * the registration is checked first: if it fails, the register dialog is opened and the app shuts
 * down. Otherwise a named semaphore keyed on the assembly name lets only the first running
 * instance finish startup, and any later instance shuts down. The constructor must run
 * InitializeRegCom before OnStartup, because CheckSignValid reads the REG_ALL key it sets.
 */
using System;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Reflection;


using LanvaTo.Classes;
using System.Globalization;

using WiReg;

namespace LanvaTo
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Held in a field so the named semaphore stays referenced while this instance runs.
        /// </summary>
        private Semaphore singleInstanceWatcher;
        private static bool createdNew;

        private string AppKeyContainer;
        private int REG_ALL;
        private string ProductName;
        private string ProductVersion;
        private string ProjectName;
        private string ProjectVersion;

        public App()
        {
            LoadLanguage();
            InitializeRegCom();
        }

        private void LoadLanguage()
        {
            LanvaTo.Properties.Resources.Culture = new CultureInfo(CheckLocalLanguage());
        }

        private string CheckLocalLanguage()
        {

            string sLocalLanguage = System.Globalization.CultureInfo.CurrentUICulture.ToString();

            // For example, zh-CN and zh-SG map to zh-CN, zh-HK maps to zh-TW, and fr-FR falls
            // through to en-US.
            if (sLocalLanguage == "zh-CN" || sLocalLanguage == "zh-SG")
            {
                return "zh-CN";
            }
            else if (sLocalLanguage.Contains("zh-"))
            {
                return "zh-TW";
            }
            else if (sLocalLanguage.Contains("en-"))
            {
                return "en-US";
            }
            else
            {
                return "en-US";
            }
        }

        private void InitializeRegCom()
        {
            CommonData.AppMode = CDataProvider.GetModeType();
            CProductInfo pCurrentProduct;
            pCurrentProduct = Common.GetCurrentProduct(CommonData.AppMode);
            AppKeyContainer = pCurrentProduct.AppKeyContainer;
            ProductName = pCurrentProduct.ProductName;
            ProductVersion = pCurrentProduct.ProductVersion;
            ProjectName = pCurrentProduct.ProjectName;
            ProjectVersion = pCurrentProduct.ProjectVersion;
            // SNKey becomes the value that CheckSignValid passes to WiRegUtility.CheckRegInfo.
            REG_ALL = pCurrentProduct.SNKey;
            WiRegUtility.Initialize(AppKeyContainer, ProductName, ProductVersion, ProjectName, ProjectVersion, "", true);
        }

        private bool CheckSignValid()
        {
            if (!WiRegUtility.CheckRegInfo(REG_ALL))
            {
                /* 檢查註冊狀態 註冊視窗 內部函數,要驗証 OEMSN，需傳入OEMID */
                WiRegUtility.DoRegister("");
                return false;
            }
            return true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            if (!CheckSignValid())
            {//檢查註冊資訊的合法性。
                CommonData.bShowAlert = false;
                App.Current.Shutdown();
                return;
            }

            // createdNew is true only when no semaphore with this name existed yet; the initial
            // count of 0 is never waited on here.
            singleInstanceWatcher = new Semaphore(0, 1, Assembly.GetExecutingAssembly().GetName().Name, out createdNew);
            if (createdNew)
            {   // if this is the first instance of the app
                base.OnStartup(e);
                return;
            }
            // otherwise, quit
            App.Current.Shutdown();
            return;
        }
    }
}

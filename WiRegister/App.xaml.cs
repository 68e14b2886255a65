/*
 * Sets the resource culture from the user's UI language when the app is constructed, then gates
 * startup. It exits if another process with the same name is running or if no arguments are given.
 * An argument of "-u" unregisters and exits. Any other first argument is stored in
 * CRegister.strFile before normal startup continues.
 */
namespace WiRegister {
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application {
        private MainWindow registerWin;

        public App() {
            LoadLanguage();
        }

        private void LoadLanguage() {
            // set Resources language
            WiRegister.Properties.Resources.Culture = new System.Globalization.CultureInfo(CheckLocalLanguage());
        }

        /// <summary>
        /// Maps the UI culture to one of three resource cultures: "zh-CN" and "zh-SG" give "zh-CN",
        /// any other "zh-" culture such as "zh-HK" gives "zh-TW", and everything else gives
        /// "en-US".
        /// </summary>
        private string CheckLocalLanguage() {
            // get local language string
            string strCulture = System.Globalization.CultureInfo.CurrentUICulture.ToString();

            // check language value
            if (strCulture == "zh-CN" || strCulture == "zh-SG")
                return "zh-CN";
            else if (strCulture.Contains("zh-"))
                return "zh-TW";
            else if (strCulture.Contains("en-"))
                return "en-US";
            else
                return "en-US";
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e) {

            System.Diagnostics.Process pCur = System.Diagnostics.Process.GetCurrentProcess();
            var processes = System.Diagnostics.Process.GetProcessesByName(pCur.ProcessName);

            // The process list includes this process, so a count above one means another instance
            // is running.
            if ( processes.Length > 1) {
                // 有相同程序正在运行退出
                System.Windows.Application.Current.Shutdown();
                return;
            }

            if (e.Args.Length == 0) {
                System.Windows.Application.Current.Shutdown();
                return;
            }

            // Later HTTP requests send their body at once instead of waiting for a 100-Continue
            // reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            
            if(e.Args[0]== "-u") {
                CRegister reg = new CRegister();
                reg.DoUnRegister();

                System.Windows.Application.Current.Shutdown();
                return;
            }
            else {
                // Stored before base.OnStartup, so the path is set by the time startup proceeds.
                CRegister.strFile = e.Args[0];
            }

            base.OnStartup(e);
        }
    }
}

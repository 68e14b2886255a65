using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LanvaTo.Classes;
using System.Net;

namespace LanvaTo.Views.AppLogin
{
    /// <summary>
    /// ServerSetting.xaml 的交互逻辑
    /// </summary>
    public partial class ServerSetting : UserControl
    {
        /// <summary>
        /// Plain CLR event raised by the Cancel button with null event args; unlike the OK result
        /// it does not bubble.
        /// </summary>
        public event EventHandler CancelEvent;

        #region 事件支持
        /// <summary>
        /// Bubbling routed event whose string payload is the URL that passed the connection check;
        /// ancestors can handle it without a reference to this control.
        /// </summary>
        public static readonly RoutedEvent SetServerOKRoutedEvent = EventManager.RegisterRoutedEvent(
           "SetServerOKEvent", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<string>), typeof(ServerSetting));


        [Description("SetServerOKEvent")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<string> SetServerOKEvent
        {
            add
            {
                AddHandler(SetServerOKRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(SetServerOKRoutedEvent, value);
            }
        }
        protected virtual void OnSetServerOKEvent(string str)   
        {
            var newEventArgs = new CustomRoutedEventArgs<string>(SetServerOKRoutedEvent, str);
            RaiseEvent(newEventArgs);
        }
        #endregion


        /// <summary>
        /// Holds the address given to the constructor until an OK click replaces it with the
        /// normalized URL that is then checked and reported.
        /// </summary>
        private string strServer = "";
        /// <summary>
        /// True from the OK click until the check result arrives on the UI thread; TextChanged
        /// reads it so typing cannot re-enable OK mid-check.
        /// </summary>
        private bool bChecking = false;

        public ServerSetting()
        {
            InitializeComponent();
        }
        public ServerSetting(string server)
            : this()
        {
            strServer = server;
        }
        /// <summary>
        /// OK is disabled first so a second click or Return cannot start a parallel check.
        /// </summary>
        private void idBtnOK_Click(object sender, RoutedEventArgs e)
        {
            idBtnOK.IsEnabled = false;
            bChecking = true;
            Classes.CommonData.CloseKeyboardWindow();

            InteractWindow.showProgressRing(idMain);
            string strInput = idTextBox.Text;
            string strPrefix = strInput.Length >= 4 ? strInput.Substring(0, 4) : strInput;
            if (String.Compare(strPrefix, @"http", true) != 0)
            {
                strServer = "http://" + idTextBox.Text;
            }
            else
            {
                strServer = idTextBox.Text;
            }
            CheckCanConnect(strServer);
        }
        /// <summary>
        /// Runs on a thread-pool thread and returns true only when GetResponse completes without
        /// throwing, so a malformed URL, a network failure or an HTTP error status all count as
        /// unreachable.
        /// </summary>
        private bool InvokeCheckCanConnect(string url)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            bool bRet = true;
            try
            {
                request = (HttpWebRequest)HttpWebRequest.Create(url);
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception)
            {
                bRet = false;
            }
            finally
            {
                // Closes the response to release the connection; it stays null when creation or
                // the request threw.
                if (response != null)
                    response.Close();
            }

            return bRet;
        }
        /// <summary>
        /// Runs on the UI thread, so it can touch controls; it resets the checking state in both
        /// outcomes before reporting.
        /// </summary>
        private void CheckCanConnectReturn(bool bRet)
        {
            InteractWindow.removeProgressRing(idMain);
            bChecking = false;
            idBtnOK.IsEnabled = true;
            if (bRet)
            {
                OnSetServerOKEvent(strServer);
            }
            else
            {
                AutoClosingMessageBox.Show(Properties.Resources.msgServerAddressError, MessageBoxButton.OK, 10000);
            }
        }
        /// <summary>
        /// The check runs through the delegate's BeginInvoke on a thread-pool thread; the callback
        /// queues resultHandler on the Dispatcher at Background priority, so CheckCanConnectReturn
        /// always runs on the UI thread.
        /// </summary>
        private void CheckCanConnect(string url)
        {
            Func<bool> asyncAction = () =>
            {
                return InvokeCheckCanConnect(url);
            };

            Action<IAsyncResult> resultHandler = asyncResult =>
            {
                // Process results 

                bool bRet = asyncAction.EndInvoke(asyncResult);

                CheckCanConnectReturn(bRet);

            };

            // The AsyncCallback delegate is called when the async operation completes. 
            AsyncCallback asyncCallback = asyncResult =>
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    resultHandler, asyncResult);

            // Begin the async operation on threadpool thread 
            asyncAction.BeginInvoke(asyncCallback, null);
        }


        private void idBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Classes.CommonData.CloseKeyboardWindow();
            CancelEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Opens the system touch keyboard, found by its window class name and executable path,
        /// whenever the box gains focus.
        /// </summary>
        private void idTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            string strClassName = "IPTip_Main_Window";
            string strPath = @"C:\Program Files\Common Files\Microsoft Shared\ink\TabTip.exe";
            Classes.CommonData.ShowAppWindow(strClassName, strPath);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(strServer))
            {
                //第一次使用server地址，无空白。
                idTextBox.Text = "http://";
            }
            else
            {
                idTextBox.Text = strServer;
            }

            //光标置尾
            idTextBox.SelectionStart = idTextBox.Text.Length;
            idTextBox.Focus();
        }

        /// <summary>
        /// OK is enabled only for non-whitespace text while no check is running.
        /// </summary>
        private void idTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox box = (TextBox)sender;
            if (string.IsNullOrWhiteSpace(box.Text))
            {
                idBtnOK.IsEnabled = false;
            }
            else
            {
                // Editing during a connection check leaves the button off until the check ends.
                idBtnOK.IsEnabled = !bChecking;
            }
        }

        /// <summary>
        /// Return acts like clicking OK only while OK is enabled, so blank text or a running check
        /// is ignored; the null event args are not used by idBtnOK_Click.
        /// </summary>
        private void idTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (!idBtnOK.IsEnabled)
                    return;

                idBtnOK_Click(sender, null);
            }
        }
    }
}

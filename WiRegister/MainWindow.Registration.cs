/*
 * Drives the registration window. The constructor loads product details through CRegister.Initial,
 * the Register button runs CRegister.DoRegister on a worker thread, and the result returns to the
 * UI thread to be shown as a message. While a request runs, the serial box and button are disabled
 * and the cursor shows wait. Success closes the application; any other result restores the
 * controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Data;              // Binding
using System.Windows.Documents;         // Adorner
using System.Windows.Media;             // VisualTreeHelper

namespace WiRegister
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window 
    {
        /// <summary>
        /// Also the DataContext; Initial must fill its strAPName and strVersion before DoRegister
        /// runs.
        /// </summary>
        public CRegister reg;
        public MainWindow()
        {
            // Window_Initialized runs inside InitializeComponent and reads DataContext.
            reg = new CRegister();
            DataContext = reg;
            InitializeComponent();

            // Initial's result is ignored: without the request file the fields stay null, so both
            // boxes stay empty.
            reg.Initial();
            txtProductName.Text = reg.strAPName;
            txtSerialNo.Text = reg.strSN;
        }

        private void idRegister_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                txtSerialNo.IsEnabled = false;
                idRegister.IsEnabled = false;
                
                // Do Register
                string validateString = txtSerialNo.Text.Trim();
                RegisterDorvoRa(validateString);
            }
            catch(Exception)
            {
                // This restores the controls only if starting the background call throws; results,
                // including failures inside DoRegister, are handled in RegisterDorvoRaSuccess.
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                txtSerialNo.IsEnabled = true;
                idRegister.IsEnabled = true;
            }
        }

        private void RegisterDorvoRa(string strNo)
        {
            // Delegate BeginInvoke runs DoRegister on a thread-pool thread so the window stays
            // responsive.
            Func<int> asyncAction = () =>
            {
                return InvokeRegisterDorvoRa(strNo);
            };

            Action<IAsyncResult> resultHandler = asyncResult =>
            {
                // EndInvoke would rethrow an exception from DoRegister, but DoRegister already
                // turns exceptions into -1.
                var result = asyncAction.EndInvoke(asyncResult);
                RegisterDorvoRaSuccess(result);
            };

            // The completion callback runs on the worker thread. It is marshalled back through the
            // Dispatcher because RegisterDorvoRaSuccess touches controls.
            AsyncCallback completedCallback = asyncResult =>
           {
               this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, resultHandler, asyncResult);
           };

            asyncAction.BeginInvoke(completedCallback, null);
        }

        private int InvokeRegisterDorvoRa(string no)
        {
            int nRet = 0;
            nRet = reg.DoRegister(no);

            return nRet;
        }

        /// <summary>
        /// Code 0 closes the application after the message, 1 reports an invalid serial, and 2 or
        /// -1 fall through to the generic failure; every failure re-enables input.
        /// </summary>
        private void RegisterDorvoRaSuccess(int nRet)
        {
            if(nRet == 0)
            {
                MessageBox.Show(Properties.Resources.strRegisterOK);
                Application.Current.Shutdown();
                return;
            }
            else if(nRet == 1)
            {
                MessageBox.Show(Properties.Resources.strSNInvalid);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                txtSerialNo.IsEnabled = true;
                idRegister.IsEnabled = true;
            }
            else
            {
                MessageBox.Show(Properties.Resources.strRegisterFail);
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                txtSerialNo.IsEnabled = true;
                idRegister.IsEnabled = true;
            }
        }

        private void idCancel_Click_1(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void txtSerialNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text still enables the button, while the click handler trims the
            // text before registering.
            if (!string.IsNullOrEmpty(txtSerialNo.Text))
            {
                idRegister.IsEnabled = true;
            }
            else
            {
                idRegister.IsEnabled = false;
            }
        }
    }
}

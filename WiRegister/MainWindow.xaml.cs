/*
 * Drives the registration window through the CRegister in its DataContext. Initialization fills in
 * the device ID. After the first render, Verify decides whether registration is blocked, and then
 * Initial runs. The modify button unlocks the serial number box for editing.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;


namespace WiRegister {
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window {
        /// <summary>
        /// The cast is null if no DataContext is set, so every handler needs it assigned before it
        /// runs.
        /// </summary>
        public CRegister MyRegister {
            get {
                return (CRegister)DataContext;
            }
        }
        private void Window_Initialized(object sender, EventArgs e) {
            MyRegister.AutoDeviceID();
        }

        private void btnModify_Click(object sender, RoutedEventArgs e) {
            txtSerialNo.IsEnabled = true;
            txtSerialNo.Focus();
            txtSerialNo.Cursor = Cursors.IBeam;
        }

        /// <summary>
        /// Only a true value changes the window; false leaves the result hidden and registration
        /// enabled.
        /// </summary>
        public void UpdateWindow(bool bLicInstalled) {

            if(bLicInstalled) {
                // cannot setup again
                txtResult.Content = Resource.ReadString("ResultReRegBtype");
                txtResult.Foreground = Brushes.Red;
                txtResult.Visibility = Visibility.Visible;
                idRegister.IsEnabled = false;
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e) {
            // This runs after the first render so the window is already visible, with Verify
            // before Initial.
            UpdateWindow(MyRegister.Verify());
            MyRegister.Initial();
        }
    }
}

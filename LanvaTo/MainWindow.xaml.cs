/*
 * Hosts the application's full-screen main window and sizes it to the primary screen, turning its
 * content 90 degrees on a portrait display. Into named panels it places an e-marker control and,
 * on request, a photogram view, and it owns a separate interaction window. Each of the three child
 * views is created lazily and kept in a field, so the many null checks decide whether an action
 * has anything to act on. A hook on the native window procedure passes device arrival and removal
 * on to the photogram view. Closing the window first checks the e-marker layer's recording status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using LanvaTo.Classes;
using LanvaTo.Views;
using LanvaTo.Views.Projector;

using IxvoZo;

namespace LanvaTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created on the first ShowInteractWindow call and reused after that; it is owned by this
        /// window.
        /// </summary>
        private InteractWindow interactWin = null;
        private EMarkerControl emarkerLayer = null;
        /// <summary>
        /// Null whenever the photogram view is not displayed, because RemovePhotogram clears the
        /// field; the next ShowPhotogram then builds a new instance.
        /// </summary>
        private PhotogramWin photogramView = null;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetFullScreenMode();
            // Keeps the window matching the screen when the resolution or orientation changes
            // after startup.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

            this.idRootLayout.Visibility = Visibility.Visible;
            // The e-marker layer is in place before the interaction window opens, so that window's
            // reglogin event can reset the board.
            ShowEmarkerWin();
            ShowInteractWindow();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The native window handle exists only from this point on, so the hook cannot be
            // attached any earlier.
            Win_SourceInitialized(this, e);
        }

        private void Win_SourceInitialized(Object sender, EventArgs e)
        {
            HwndSource source = HwndSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
                // Registers the window handle with DeviceNotification so that device-change
                // messages reach WndProc.
                DeviceNotification.RegisterImgDeviceNotification(source.Handle);
            }
        }

        /// <summary>
        /// Refreshes the device list on device arrival or complete removal. It never sets handled
        /// and always returns zero, so WPF still processes every message as usual.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_DEVICECHANGE = 0x0219;
            if (msg == WM_DEVICECHANGE)
            {
                // wParam carries the device event type; any other DBT code is ignored.
                int prm = (int)wParam;
                const int DBT_DEVICECOMPLETEREMOVAL = 0x8004;
                const int DBT_DEVICEARRIVAL = 0x8000;
                switch (prm)
                {
                    case DBT_DEVICEARRIVAL:
                        UpdateDeviceList();
                        break;
                    case DBT_DEVICECOMPLETEREMOVAL:
                        UpdateDeviceList();
                        break;
                }
            }
            return IntPtr.Zero;
        }

        private void UpdateDeviceList()
        {
            // Does nothing when no photogram view exists; ShowPhotogram queries the devices again
            // itself.
            if (photogramView != null)
            {
                photogramView.UpdateDeviceList();
            }
        }


        /// <summary>
        /// 画面解像度が変わったとき
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Re-runs the sizing, so turning a 1920x1080 display into 1080x1920 switches the
            // rotation angle from 0 to 90.
            SetFullScreenMode();
        }

        /// <summary>
        /// ウィンドウのサイズを画面サイズと同じにする
        /// </summary>
        private void SetFullScreenMode()
        {
            double SCREEN_WIDTH = SystemParameters.PrimaryScreenWidth;
            double SCREEN_HEIGHT = SystemParameters.PrimaryScreenHeight;
            if (SCREEN_WIDTH < SCREEN_HEIGHT) //縦長の画面のとき
            {
                //90度回転する
                this.id_windowRotate.Angle = 90;
            }
            else//横長の画面のとき
            {
                this.id_windowRotate.Angle = 0;
            }
            // The window is set to Normal so that the explicit Top, Left, Width and Height take
            // effect. Topmost keeps it above other windows.
            this.WindowState = System.Windows.WindowState.Normal;
            this.Topmost = true;
            this.Top = 0;
            this.Left = 0;
            this.Width = SCREEN_WIDTH;
            this.Height = SCREEN_HEIGHT;
        }

        private void ShowInteractWindow()
        {
            if (interactWin == null)
            {
                interactWin = new InteractWindow();
                // Subscribed only when the window is created, so repeated calls show the same
                // instance without adding handlers.
                interactWin.regloginEvent += interactWin_regloginEvent;
                interactWin.Owner = this;
            }
            interactWin.Show();
        }

        void interactWin_regloginEvent(object sender, EventArgs e)
        {
            // After the interaction window raises its reglogin event, the photogram view is
            // discarded and the board status is reset.
            this.RemovePhotogram();
            if (emarkerLayer != null)
            {
                emarkerLayer.ResetBoardStatus(); // reset a board's status.
            }
        }

        public Window GetInteractWindow()
        {
            return interactWin;
        }

        #region EMarkerLayer
        private void ShowEmarkerWin()
        {
            if (this.emarkerLayer == null)
            {
                this.emarkerLayer = new EMarkerControl();
                this.emarkerLayer.OnRecCompleted += emarkerLayer_OnRecCompleted;
            }
	        // The Contains check allows repeated calls without adding the control to the panel
	        // twice; WPF does not let an element have two parents.
	        if (!this.idEmarkerLayer.Children.Contains(this.emarkerLayer))
	        {
                this.idEmarkerLayer.Children.Add(this.emarkerLayer);
	        }
        }

        void emarkerLayer_OnRecCompleted(object sender, IxvoZo.Modules.Classes.CustomRoutedEventArgs<string> e)
        {
            // The event carries the name of the finished recording file. It is forwarded only if
            // the interaction window exists and is dropped otherwise.
            var file_name = e.param as string;
            if (this.interactWin == null)
            {
                return;
            }
            interactWin.OnSaveScreen(2, file_name);
        }

        /// <summary>
        /// True hides the photogram tool bar and turns the e-marker tool bar off; false does the
        /// reverse. The default is true.
        /// </summary>
        public void HideWindowTools(bool value = true)
        {
            if (value)
            {
                if (photogramView != null)
                {
                    photogramView.HideToolsBar(true);
                }

                if (this.emarkerLayer != null)
                {
                    this.emarkerLayer.SetEmarkerToolBar(false);
                }
            }
            else
            {
                if (photogramView != null)
                {
                    photogramView.HideToolsBar(false);
                }
                if (this.emarkerLayer != null)
                {
                    this.emarkerLayer.SetEmarkerToolBar(true);
                }
            }
        }
        #endregion

        #region PhotogramWin
        public int ShowPhotogram()
        {
            if (this.photogramView == null)
            {
                this.photogramView = new PhotogramWin(0, 0);
                // Each new instance gets its own Close subscription, which routes through
                // RemovePhotogram.
                this.photogramView.Close += photogramView_Close;
            }
            int dev_count = 0;
            // The number of devices decides whether the view is added to the layer or closed with
            // a message.
            dev_count = (this.photogramView.GetDeviceList()).Count;
            if (dev_count > 0)
            {
                if (!this.idPhotogramLayer.Children.Contains(this.photogramView))
                {
                    this.idPhotogramLayer.Children.Add(this.photogramView);
                }
            }
            else {
                this.photogramView.CloseWindow();
                MessageBox.Show(Properties.Resources.strNoDevice, CommonData.msgTitle, MessageBoxButton.OK);
            }
            // Zero tells the caller that no device was found and no view was shown.
            return dev_count;
        }

        void photogramView_Close(object sender, RoutedEventArgs e)
        {
            this.RemovePhotogram();
        }

        public void RemovePhotogram()
        {
            if (this.photogramView != null)
            {
                if (this.idPhotogramLayer.Children.Contains(this.photogramView))
                {
                    this.idPhotogramLayer.Children.Remove(this.photogramView);
                }
                // Clearing the field makes the next ShowPhotogram create a fresh view.
                this.photogramView = null;
            }
        }
        #endregion

        #region override Window functions.
        /// <summary>
        /// Minimizing this window hides every other application window. Any other state, including
        /// Maximized, shows them all again.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            if (this.WindowState == System.Windows.WindowState.Minimized)
            {
                for (int i = 0; i < Application.Current.Windows.Count; i++)
                {
                    if (Application.Current.Windows[i] is MainWindow)
                    {
                        //Do not Hide main window.
                    }
                    else
                    {
                        Application.Current.Windows[i].Hide(); //hide other other windows.
                    }
                }
            }
            else
            {
                for (int i = 0; i < Application.Current.Windows.Count; i++)
                {
                    if (Application.Current.Windows[i] is MainWindow)
                    {
                        //Do not Show main window.
                    }
                    else
                    {
                        Application.Current.Windows[i].Show(); //Show other other windows.
                    }
                }
            }
            base.OnStateChanged(e);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.emarkerLayer != null)
            {
                int nRecStatus = this.emarkerLayer.GetRecStatus();
                // Any status other than Rec_Normal counts as an active or paused recording.
                if (nRecStatus != (int)IxvoZo.Modules.Classes.RecStatus.Rec_Normal)
                {
                    // Pauses the recording while the dialog is open. If the user answers Yes,
                    // closing goes ahead with the recording still paused.
                    this.emarkerLayer.PauseScreenRec(); // pause recording on screen
                    MessageBoxResult result = MessageBox.Show(Properties.Resources.strRecordingQuitMsg, CommonData.msgTitle, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        // Recording resumes only if it was running before; a recording that was
                        // already paused stays paused.
                        if (nRecStatus == (int)IxvoZo.Modules.Classes.RecStatus.Rec_Doing)
                        {
                            this.emarkerLayer.ResumeScreenRec(); // Resume recording on screen
                        }
                        return;
                    }
                }
                else
                {
                    // With no recording, the quit prompt appears only when CommonData.bShowAlert
                    // is set. If no e-marker layer exists, the window closes without any prompt.
                    if (CommonData.bShowAlert == true)
                    {
                        MessageBoxResult result = MessageBox.Show(Properties.Resources.strQuitMsg, CommonData.msgTitle, MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.Cancel)
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }
        #endregion

    }
}

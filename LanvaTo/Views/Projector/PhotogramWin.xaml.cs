/*
 * StartDevice runs on Loaded, on a device pick in the combo box and from UpdateDeviceList. It
 * first drops any old connection, then connects the chosen driver, reads its format and sets
 * inFormat, outFormat and frameBitmap, which OnFrame reads on every frame. GetDeviceList must have
 * filled driverIndex beforehand, or StartDevice finds no device and shows nothing. CloseWindow
 * runs on Unloaded and from the close button; it stops the timer and destroys the capture window,
 * but keeps the list for a later start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace LanvaTo.Views.Projector
{
    /// <summary>
    /// PhotogramWin.xaml: the live image of a video capture device (Video for Windows, avicap32).
    /// A hidden capture window grabs a frame on each timer tick; the frame is decompressed by the
    /// system codecs and drawn into a WPF bitmap, so the board layer above can draw over it.
    /// </summary>
    public partial class PhotogramWin : UserControl
    {
        private const int WS_CHILD = 0x40000000;
        private const int WM_CAP_START = 0x400;
        private const int WM_CAP_SET_CALLBACK_FRAME = WM_CAP_START + 5;
        private const int WM_CAP_DRIVER_CONNECT = WM_CAP_START + 10;
        private const int WM_CAP_DRIVER_DISCONNECT = WM_CAP_START + 11;
        private const int WM_CAP_GET_VIDEOFORMAT = WM_CAP_START + 44;
        private const int WM_CAP_GRAB_FRAME_NOSTOP = WM_CAP_START + 61;

        private delegate IntPtr FrameCallback(IntPtr hWnd, IntPtr lpVHdr);

        [DllImport("avicap32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr capCreateCaptureWindow(string lpszWindowName, int dwStyle, int x, int y, int nWidth, int nHeight, IntPtr hWndParent, int nID);
        [DllImport("avicap32.dll", CharSet = CharSet.Unicode)]
        private static extern bool capGetDriverDescription(int wDriverIndex, StringBuilder lpszName, int cbName, StringBuilder lpszVer, int cbVer);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// The int[] overload passes the array's address, so the driver fills inFormat in place;
        /// the delegate overload passes a native function pointer that stays valid only while the
        /// delegate object lives.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, int[] lParam);
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, FrameCallback lParam);
        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hWnd);
        /// <summary>
        /// With a zero hic the system picks a decompressor for lpbiIn. The result is a global
        /// memory handle to a packed DIB, header first, which the caller must free.
        /// </summary>
        [DllImport("msvfw32.dll")]
        private static extern IntPtr ICImageDecompress(IntPtr hic, int uiFlags, int[] lpbiIn, IntPtr lpBits, int[] lpbiOut);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr hMem);

        private ObservableCollection<string> deviceList = new ObservableCollection<string>();
        /// <summary>
        /// Runs parallel to deviceList: driverIndex[k] is the driver slot behind deviceList[k],
        /// since empty slots are skipped. With drivers in slots 0 and 3 it holds {0, 3}.
        /// </summary>
        private List<int> driverIndex = new List<int>();
        private int nDevice;
        private IntPtr hCapWnd = IntPtr.Zero;
        // BITMAPINFOHEADERs as ints: the device's frame format, and the RGB24 format drawn.
        private int[] inFormat;
        private int[] outFormat;
        private WriteableBitmap frameBitmap;
        private FrameCallback frameCallback;
        private DispatcherTimer grabTimer;
        /// <summary>
        /// Set while code changes the list or the selection, so idCmbDevice_SelectionChanged does
        /// not reconnect partway through.
        /// </summary>
        private bool bUpdating;

        /// <summary>
        /// device: the index in the device list to show first; angle: the image's rotation in degrees.
        /// </summary>
        public PhotogramWin(int device, int angle)
        {
            InitializeComponent();

            nDevice = device;
            // A LayoutTransform applies before layout, so at 90 or 270 degrees the control sizes
            // itself to the turned image.
            idImgView.LayoutTransform = new RotateTransform(angle);
            idCmbDevice.ItemsSource = deviceList;
            // Kept in a field: the capture window calls it after SendMessage has returned.
            frameCallback = new FrameCallback(OnFrame);
            grabTimer = new DispatcherTimer();
            grabTimer.Interval = TimeSpan.FromMilliseconds(66);
            grabTimer.Tick += new EventHandler(grabTimer_Tick);
        }

        #region 事件支持
        public static readonly RoutedEvent CloseEvent = EventManager.RegisterRoutedEvent(
           "Close", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PhotogramWin));

        [Description("Close")]
        public event RoutedEventHandler Close
        {
            add
            {
                AddHandler(CloseEvent, value);
            }
            remove
            {
                RemoveHandler(CloseEvent, value);
            }
        }
        protected virtual void OnClose()
        {
            RaiseEvent(new RoutedEventArgs(CloseEvent));
        }
        #endregion

        /// <summary>
        /// The video capture drivers the system lists (indices 0 to 9).
        /// </summary>
        public ObservableCollection<string> GetDeviceList()
        {
            // Clearing the bound list changes the combo box selection; bUpdating keeps that change
            // from starting a device.
            bUpdating = true;
            deviceList.Clear();
            driverIndex.Clear();
            for (int i = 0; i < 10; i++)
            {
                StringBuilder name = new StringBuilder(256);
                StringBuilder ver = new StringBuilder(256);
                if (capGetDriverDescription(i, name, name.Capacity, ver, ver.Capacity))
                {
                    deviceList.Add(name.ToString());
                    driverIndex.Add(i);
                }
            }
            bUpdating = false;
            return deviceList;
        }

        /// <summary>
        /// Called when a device arrives or is removed: the list is read again and a shown view
        /// reconnects.
        /// </summary>
        public void UpdateDeviceList()
        {
            GetDeviceList();
            if (this.IsLoaded)
            {
                StartDevice();
            }
        }

        public void HideToolsBar(bool bHide)
        {
            idToolsBar.Visibility = bHide ? Visibility.Collapsed : Visibility.Visible;
        }

        private void StartDevice()
        {
            // Any earlier capture window and timer are released first, so StartDevice can safely
            // run again for another device.
            CloseWindow();
            if (driverIndex.Count == 0)
                return;
            // A position left out of range falls back to the first device, for example 2 after the
            // list shrinks to two devices.
            if (nDevice < 0 || nDevice >= driverIndex.Count)
                nDevice = 0;
            bUpdating = true;
            idCmbDevice.SelectedIndex = nDevice;
            bUpdating = false;

            IntPtr hParent = new WindowInteropHelper(Window.GetWindow(this)).Handle;
            // The window is a 1×1 child of this control's top-level window: it only holds the
            // driver connection, and WPF draws the picture.
            hCapWnd = capCreateCaptureWindow("PhotogramWin", WS_CHILD, 0, 0, 1, 1, hParent, 0);
            // The connect message returns zero when the driver can't be opened; the window is then
            // destroyed and nothing is shown.
            if (SendMessage(hCapWnd, WM_CAP_DRIVER_CONNECT, (IntPtr)driverIndex[nDevice], IntPtr.Zero) == IntPtr.Zero)
            {
                CloseWindow();
                return;
            }
            // With no buffer, the message only returns the format's size in bytes. The array is
            // rounded up to whole ints (42 bytes gives 11), and the second call fills it.
            int size = (int)SendMessage(hCapWnd, WM_CAP_GET_VIDEOFORMAT, IntPtr.Zero, IntPtr.Zero);
            inFormat = new int[(size + 3) / 4];
            SendMessage(hCapWnd, WM_CAP_GET_VIDEOFORMAT, (IntPtr)size, inFormat);
            // Indices 1 and 2 are biWidth and biHeight; a negative height marks top-down rows, so
            // only its magnitude sizes the bitmap.
            int width = inFormat[1];
            int height = Math.Abs(inFormat[2]);
            // biSize, biWidth, biHeight, biPlanes 1 | biBitCount 24, BI_RGB, biSizeImage.
            outFormat = new int[] { 40, width, height, 1 | (24 << 16), 0, ((width * 3 + 3) & ~3) * height, 0, 0, 0, 0 };
            frameBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
            idImgView.Source = frameBitmap;
            // Rows come bottom-up, except from a device that sends top-down RGB itself.
            idImgView.RenderTransform = new ScaleTransform(1, (inFormat[4] == 0 && inFormat[2] < 0) ? 1 : -1);
            SendMessage(hCapWnd, WM_CAP_SET_CALLBACK_FRAME, IntPtr.Zero, frameCallback);
            grabTimer.Start();
        }

        void grabTimer_Tick(object sender, EventArgs e)
        {
            // Each tick requests one frame; ticks run on this thread, so a slow frame delays the
            // next tick rather than overlapping it.
            SendMessage(hCapWnd, WM_CAP_GRAB_FRAME_NOSTOP, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Runs on this thread inside the grab's SendMessage. lpVHdr is a VIDEOHDR: lpData, then
        /// dwBufferLength, then dwBytesUsed.
        /// </summary>
        private IntPtr OnFrame(IntPtr hWnd, IntPtr lpVHdr)
        {
            IntPtr pData = Marshal.ReadIntPtr(lpVHdr);
            // dwBytesUsed comes after the lpData pointer and the 4-byte dwBufferLength, which puts
            // it at offset 12 in a 64-bit process and 8 in a 32-bit one.
            int nBytes = Marshal.ReadInt32(lpVHdr, IntPtr.Size + 4);
            Int32Rect rect = new Int32Rect(0, 0, frameBitmap.PixelWidth, frameBitmap.PixelHeight);
            int stride = (rect.Width * 3 + 3) & ~3;
            // Index 4 is biCompression (0 is uncompressed RGB). biPlanes and biBitCount share
            // index 3, so its high half is the bit count: 1 | (24 << 16) is 0x00180001.
            if (inFormat[4] == 0 && (inFormat[3] >> 16) == 24)
            {
                frameBitmap.WritePixels(rect, pData, stride * rect.Height, stride);
                return IntPtr.Zero;
            }
            // biSizeImage is set to this frame's byte count, which can change from frame to frame
            // in a compressed format.
            inFormat[5] = nBytes;
            IntPtr hDib = ICImageDecompress(IntPtr.Zero, 0, inFormat, pData, outFormat);
            if (hDib != IntPtr.Zero)
            {
                IntPtr pDib = GlobalLock(hDib);
                // The packed DIB begins with its header, whose first int is the header's own size,
                // so the pixels start that many bytes in (40 for a 24-bit header with no colour
                // table).
                frameBitmap.WritePixels(rect, pDib + Marshal.ReadInt32(pDib), stride * rect.Height, stride);
                GlobalUnlock(hDib);
                GlobalFree(hDib);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Stops the device; the view stays and starts it again when it is shown.
        /// </summary>
        public void CloseWindow()
        {
            grabTimer.Stop();
            if (hCapWnd != IntPtr.Zero)
            {
                // The callback is cleared before disconnecting, so the driver no longer holds a
                // pointer to this object's delegate.
                SendMessage(hCapWnd, WM_CAP_SET_CALLBACK_FRAME, IntPtr.Zero, IntPtr.Zero);
                SendMessage(hCapWnd, WM_CAP_DRIVER_DISCONNECT, IntPtr.Zero, IntPtr.Zero);
                DestroyWindow(hCapWnd);
                hCapWnd = IntPtr.Zero;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            StartDevice();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseWindow();
        }

        private void idCmbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 after the list is cleared; that change, and any change made by
            // code, is ignored.
            if (bUpdating || idCmbDevice.SelectedIndex < 0)
                return;
            nDevice = idCmbDevice.SelectedIndex;
            StartDevice();
        }

        private void idBtnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseWindow();
            OnClose();
        }
    }
}

/*
 * Hosts one RandomSelection inside idRootLayout, built from the XML text and view mode given to
 * the constructor once the control loads, and raises ReadyStart and Cancel as bubbling routed
 * events. It records the render transform on load and restores it whenever display settings
 * change. Release must be called to detach from the static display-settings event, which otherwise
 * keeps this control referenced, and to release the inner RandomSelection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;



namespace WiSelection
{
    /// <summary>
    /// WinRandSelection.xaml 的交互逻辑
    /// </summary>
    ///
    public partial class WinRandSelection : UserControl
    {
        private bool IsSimpleMode = false;

        private string dataSourceXml = "";

        private System.Windows.Media.Matrix originMatrix;

        public WinRandSelection(string data = "" , int viewMode = 0)
        {
            dataSourceXml = data;

            IsSimpleMode = CheckViewMode(viewMode);
            
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(WinRandSelection_Loaded);
        }

        /// <summary>
        /// 0 selects simple mode and 1 full mode; any other value also gives full mode.
        /// </summary>
        private Boolean CheckViewMode(int mode)
        {
            Boolean isSimple = false;
            switch (mode)
            {
                case 0:
                    isSimple = true;
                    break;
                case 1:
                    isSimple = false;
                    break;
            }

            return isSimple;
        }


        private void WinRandSelection_Loaded(object sender, RoutedEventArgs e)
        {
            ShowRandomSelection(dataSourceXml);

            // RenderTransform must be a MatrixTransform here; otherwise the cast gives null and
            // reading Matrix throws.
            originMatrix = (this.RenderTransform as System.Windows.Media.MatrixTransform).Matrix;
            // Removed first so repeated loads keep one handler; Release removes it.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);

        }
  
        /// <summary>
        /// Replaces the transform with the matrix captured on load, undoing any change made to it
        /// since then; any failure is ignored.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            try
            {
                this.RenderTransform = new System.Windows.Media.MatrixTransform(originMatrix);
            }
            catch (Exception)
            {
            }
        }

        #region Public Property
        public static readonly RoutedEvent ReadyStartEvent =
       EventManager.RegisterRoutedEvent("ReadyStart", RoutingStrategy.Bubble,
        typeof(ParamRoutedEventHandler<int>), typeof(WinRandSelection));

        [Description("Ready Start")]
        public event ParamRoutedEventHandler<int> ReadyStart { add { AddHandler(ReadyStartEvent, value); } remove { RemoveHandler(ReadyStartEvent, value); } }

        /// <summary>
        /// The parameter is stored in the args as Object, so handlers must cast it back.
        /// </summary>
        protected virtual void OnReadyStart(object param)
        {
            ParamRoutedEventArgs<int> args = new ParamRoutedEventArgs<int>(ReadyStartEvent, param);
            RaiseEvent(args);
        }

        public static readonly RoutedEvent CancelEvent =
      EventManager.RegisterRoutedEvent("Cancel", RoutingStrategy.Bubble,
       typeof(RoutedEventHandler), typeof(WinRandSelection));

        [Description("Cancel")]
        public event RoutedEventHandler Cancel { add { AddHandler(CancelEvent, value); } remove { RemoveHandler(CancelEvent, value); } }

        protected virtual void OnCancel()
        {
            RoutedEventArgs args = new RoutedEventArgs(WinRandSelection.CancelEvent);
            RaiseEvent(args);
        }


        private RandomSelection randomWin;
        #endregion

        #region Bingo
        /// <summary>
        /// data is used only when the inner control is first created; later calls reuse that
        /// control and ignore data until RemoveRandomSelection clears it.
        /// </summary>
        private void ShowRandomSelection(String data)
        {
            if (randomWin == null)
            {
                randomWin = new RandomSelection(20, IsSimpleMode);

                randomWin.SetRandomDataSource(data);

            }

            if (!idRootLayout.Children.Contains(randomWin))
            {
                idRootLayout.Children.Add(randomWin);
            }
        }

        private void RemoveRandomSelection()
        {
            if (randomWin != null)
            {
                if (idRootLayout.Children.Contains(randomWin))
                {
                    idRootLayout.Children.Remove(randomWin);
                }

                // Release runs after removal from the layout, and the field is cleared so the next
                // ShowRandomSelection builds a new instance.
                randomWin.Release();
                randomWin = null;
            }
        }
        #endregion

     
        #region Release

        public void Release()
        {
            // A new delegate for the same method and target removes the one added on load, because
            // delegates compare equal by method and target.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemEvents_DisplaySettingsChanged);
            RemoveRandomSelection();
        }
     
      

        #endregion
    }
}

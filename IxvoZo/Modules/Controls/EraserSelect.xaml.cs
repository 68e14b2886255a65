using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IxvoZo.Modules.Classes;
using static IxvoZo.Modules.Classes.CustomEvent;

namespace IxvoZo.Modules.Controls {
    /// <summary>
    /// Interaction logic for EraserSelect.xaml
    /// </summary>
    public partial class EraserSelect : UserControl
    {
        private ToolPenInfo penInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="EraserSelect"/> class.
        /// </summary>
        /// <param name="info"></param>
        public EraserSelect(ToolPenInfo info) {
            penInfo = info;
            // Named elements such as idCurve and idSlider are null until this call, so they are
            // set up after it.
            InitializeComponent();

            idCurve.LineThickness = penInfo.eraserThickness;
            idSlider.Value = penInfo.eraserThickness;
        }

        #region  IdSlider

        private void idSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dVal = e.NewValue;
            // The constructor's Value assignment arrives before the pop-up is loaded and is
            // skipped here; every move by the user is taken.
            if (!this.IsLoaded)
                return;
            idCurve.LineThickness = dVal;
            penInfo.eraserThickness = dVal;
        }

        #endregion

        public void SetTopMargin(double nTop)
        {
            // Only the top offset varies; the left inset stays at 2.
            idMain.Margin = new Thickness(2, nTop, 0, 0);
        }

        #region Event

        private void idMask_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            // The transparent backdrop takes clicks on its empty area. Closing reports the current
            // penInfo.
            if (element is Grid)
            {
                OnSelectCompleted(penInfo);
            }
        }
        #endregion

        #region CustomEvent
        // Provide CLR accessors for the event
        [System.ComponentModel.Description("Select Completed")]
        public event CustomRoutedEventHandler<ToolPenInfo> SelectCompleted
        {
            add { AddHandler(SelectCompletedEvent, value); }
            remove { RemoveHandler(SelectCompletedEvent, value); }
        }
        // This method raises the SelectCompleted event
        protected virtual void OnSelectCompleted(ToolPenInfo param)
        {
            CustomRoutedEventArgs<ToolPenInfo> args = new CustomRoutedEventArgs<ToolPenInfo>(SelectCompletedEvent, param);
            // Bubbles, so any ancestor can handle SelectCompleted.
            RaiseEvent(args);
        }
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent SelectCompletedEvent = EventManager.
            RegisterRoutedEvent("SelectCompleted", RoutingStrategy.Bubble,
            typeof(CustomRoutedEventHandler<ToolPenInfo>), typeof(EraserSelect));

        #endregion

    }
}

/*
 * A WPF user control for entering a whole-number countdown length, accepted only within minNumber
 * to maxNumber. An accepted value is reported through a bubbling SetCompleted routed event, and
 * the stop button raises a bubbling Cancel event instead. On load it closes the touch keyboard,
 * fills the box with defTimes and focuses it, and the GotFocus handler then selects the text. The
 * start button and Return share DoSetTimerAction, which parses the text and either refocuses the
 * box or closes the keyboard and raises SetCompleted.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;
using System.Windows.Input;

namespace LanvaTo.Views.Countdown
{
    /// <summary>
    /// SetCountDown.xaml 的交互逻辑
    /// </summary>
    public partial class SetCountDown : UserControl
    {
        /// <summary>
        /// Written into the box on every Loaded; set from the constructor's value argument.
        /// </summary>
        private int defTimes = 10;
        /// <summary>
        /// Inclusive bounds checked by DoSetTimerAction and printed into idTxtRange, giving
        /// "(3~300)" with these values.
        /// </summary>
        private int minNumber = 3;
        private int maxNumber = 300;
        public SetCountDown(int value = 10, int minvalue = 3, int maxvalue = 300)
        {
            defTimes = value;
            InitializeComponent();
            idTxtRange.Text = "(" + minNumber.ToString() + "~" + maxNumber.ToString() + ")";
            this.Loaded += new RoutedEventHandler(SetCountTime_Loaded);
        }

        /// <summary>
        /// Runs each time the control is loaded into the tree, so re-showing it resets the box to
        /// defTimes and reselects it.
        /// </summary>
        private void SetCountTime_Loaded(object sender, RoutedEventArgs e)
        {
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());

            idTxtCounts.Text = defTimes.ToString();
            FocusAndSelectAll(idTxtCounts);


        }


        /// <summary>
        /// Sets focus; idTxtCounts_GotFocus then selects the text.
        /// </summary>
        private void FocusAndSelectAll(TextBox tbox)
        {
            tbox.Focus();
        }

        #region 事件支持
        /// <summary>
        /// Bubbling event whose int payload is the accepted count.
        /// </summary>
        public static readonly RoutedEvent SetCompletedEvent = EventManager.RegisterRoutedEvent(
           "SetCompleted", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<int>), typeof(SetCountDown));


        [Description("Set Completed")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<int> SetCompleted
        {
            add
            {
                AddHandler(SetCompletedEvent, value);
            }
            remove
            {
                RemoveHandler(SetCompletedEvent, value);
            }
        }
        protected virtual void OnSetCompleted(object param)
        {
            var newEventArgs = new CustomRoutedEventArgs<int>(SetCompletedEvent, param);
            RaiseEvent(newEventArgs);
        }
        #endregion

        #region 事件支持
        /// <summary>
        /// The field named CancelEvent holds the RoutedEvent identifier behind the Cancel event.
        /// </summary>
        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent(
           "Cancel", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SetCountDown));

        [Description("Cancel")]
        public event RoutedEventHandler Cancel
        {
            add
            {
                AddHandler(CancelEvent, value);
            }
            remove
            {
                RemoveHandler(CancelEvent, value);
            }
        }
        protected virtual void OnCancel()
        {
            var newEventArgs = new RoutedEventArgs(CancelEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion


        /// <summary>
        /// TryParse sets nRet to 0 on failure, so the reset restores defaultvalue; "abc", "" or an
        /// int overflow such as "99999999999" give the default, while "12" gives 12.
        /// </summary>
        private int SafeParseInt(string value, int defaultvalue = 0)
        {
            int nRet = defaultvalue;

            bool bOk = int.TryParse(value, out nRet);
            if (!bOk)
                nRet = defaultvalue;

            return nRet;
        }
        private void DoSetTimerAction()
        {
            // The fallback 0 is below minNumber, so unparsable text is rejected by the range
            // check.
            int nCount = SafeParseInt(idTxtCounts.Text, 0);
            // E.g. "2" or "301" refocus and select the box and raise nothing, while "60" passes.
            if (nCount < minNumber || nCount > maxNumber)
            {
                FocusAndSelectAll(idTxtCounts);
                return;
            }


            // The keyboard closes only on success; an invalid entry leaves it open for correction.
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
            OnSetCompleted(nCount);
        }
        private void idBtnStartTimer_Click(object sender, RoutedEventArgs e)
        {
            DoSetTimerAction();
        }

        private void idBtnStopTimer_Click(object sender, RoutedEventArgs e)
        {
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
            OnCancel();
        }

        private void idTxtCounts_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting everything on focus makes typing replace the shown value instead of
            // appending to it.
            idTxtCounts.SelectAll();
        }

        /// <summary>
        /// Opens the touch keyboard once a touch leaves the box, i.e. after the user taps it.
        /// </summary>
        private void idTxtCounts_TouchLeave(object sender, System.Windows.Input.TouchEventArgs e)
        {
            //系统自带键盘
            Common.ShowKeyboardWindow(Common.GetTabTipClassName(), Common.GetTabTipKeyboardPath());
        }
        /// <summary>
        /// Return submits the same way as the start button.
        /// </summary>
        private void idTxtCounts_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                DoSetTimerAction();
            }
        }
    }
}

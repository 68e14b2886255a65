/*
 * Asks for a student count, checks it against an inclusive range of 2 to 300, and reports it
 * through a bubbling routed event, or reports cancellation through a second one. The OK button and
 * the Enter key both take the validation path. Cancel skips validation. On load, the text box is
 * filled from the constructor's count, then focused and selected. The keyboard window managed by
 * Common is closed on load, reopened on touch leave, and closed again before either event is
 * raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvaTo.Classes;
using LanvaTo.Classes.CustomEvent;


namespace LanvaTo.Views.SetRandom
{
    /// <summary>
    /// SetRandom.xaml 的互動邏輯
    /// </summary>
    public partial class SetRandom:UserControl
    {
        /// <summary>
        /// 设定自订义事件RoutedEvent
        /// </summary>
        public static readonly RoutedEvent SetRandomCompletedEvent = EventManager.RegisterRoutedEvent(
            "SetRandomCompleted",
            RoutingStrategy.Bubble,
            typeof(CustomRoutedEventHandler<int>),
            typeof(SetRandom));

        /// <summary>
        /// 设定自订义事件
        /// </summary>
        [System.ComponentModel.Description("SetRandom Completed")]
        public event CustomRoutedEventHandler<int> SetRandomCompleted
        {
            add
            {
                // Handlers live in WPF's routed-event store rather than in a delegate field, so
                // ancestors can also listen with AddHandler and receive the event as it bubbles.
                this.AddHandler(SetRandomCompletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SetRandomCompletedEvent, value);
            }
        }

        // This method raises the SetRandomCompleted event
        protected virtual void OnSetCompleted(Object param)
        {
            // The payload is typed Object, but the only caller, DoSetRandomAction, passes a count
            // that has already passed the range check.
            CustomRoutedEventArgs<int> newEventArgs = new CustomRoutedEventArgs<int>(SetRandom.SetRandomCompletedEvent, param, null);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        public static readonly RoutedEvent CancelEvent = EventManager.RegisterRoutedEvent(
            "Cancel",
            RoutingStrategy.Bubble,
            typeof(RoutedEventHandler),
            typeof(SetRandom));

        /// <summary>
        /// 取消事件
        /// </summary>
        [System.ComponentModel.Description("Cancel")]
        public event RoutedEventHandler Cancel
        {
            add
            {
                this.AddHandler(CancelEvent, value);
            }
            remove
            {
                this.RemoveHandler(CancelEvent, value);
            }
        }

        // This method raises the Cancel event
        protected virtual void OnCancel()
        {
            // RoutedEventArgs 可以在 routed event 中送出引发该事件的连接对象
            RoutedEventArgs newEventArgs = new RoutedEventArgs(SetRandom.CancelEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Initial count for the text box, set by the constructor and read only on Loaded.
        /// </summary>
        int nStudents = 2;
        /// <summary>
        /// These are inclusive bounds: 2 and 300 are accepted, while 1 and 301 are rejected.
        /// </summary>
        int minStudents = 2;
        int maxStudents = 300;

        public SetRandom(int nStu)
        {
            // Stored before InitializeComponent and only used on Loaded, so it is not checked
            // against the bounds here.
            this.nStudents = nStu;

            InitializeComponent();
        }

        
        private void idBtnOK_Click(object sender, RoutedEventArgs e)
        {

            DoSetRandomAction();
        }

        private void idBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
            OnCancel();
        }

        private void idTxtCounts_TouchLeave(object sender, TouchEventArgs e)
        {
            // Lifting a finger off the text box brings the keyboard window back for touch entry.
            Common.ShowKeyboardWindow(Common.GetTabTipClassName(), Common.GetTabTipKeyboardPath());
        }
        private void idTxtCounts_KeyDown(object sender, KeyEventArgs e)
        {
            // Return behaves exactly like the OK button. Other keys pass through to the text box.
            if (e.Key == Key.Return)
            {
                DoSetRandomAction();
            }
        }

        private int SafeParseInt(string value, int defaultvalue = 0)
        {
            int result = defaultvalue;
            // On failure, TryParse writes 0 into result, so the reset below is what makes the
            // default stick. For example, "abc" gives the default, "12" gives 12, and
            // "99999999999" overflows int and gives the default.
            bool isSuccess = int.TryParse(value, out result);
            if (!isSuccess)
            {
                result = defaultvalue;
            }
            return result;
        }

        private void DoSetRandomAction()
        {
            // The default of 0 is below the minimum, so blank or non-numeric text is rejected the
            // same way as an out-of-range number.
            int setCounts = SafeParseInt(idTxtCounts.Text, 0);
            if (setCounts < this.minStudents || setCounts > maxStudents)
            {
                // On rejection, no event is raised. The text is reselected so that typing replaces
                // it.
                FocusAndSelectAll(idTxtCounts);
                return;
            }
            // The keyboard is closed before raising the event, so it is already gone when handlers
            // run.
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
            OnSetCompleted(setCounts);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Common.CloseKeyboardWindow(Common.GetTabTipClassName());
            // A count of 0 shows as an empty box rather than "0". Other values, even out-of-range
            // ones, are shown as they are and only rejected on OK.
            if (this.nStudents == 0) idTxtCounts.Text = "";
            else idTxtCounts.Text = this.nStudents.ToString();
            FocusAndSelectAll(idTxtCounts);
        }

        private void FocusAndSelectAll(TextBox tbox)
        {
            tbox.Focus();
            tbox.SelectAll();
        }

    }
}

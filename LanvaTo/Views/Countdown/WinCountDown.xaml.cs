using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace WiCountDown
{
    /// <summary>
    /// WinCountDown.xaml: shows the time left, one tick a second, and raises TimeFinish at zero.
    /// </summary>
    public partial class WinCountDown : UserControl
    {
        private int nSeconds;
        private DispatcherTimer timer;

        public WinCountDown(int seconds)
        {
            InitializeComponent();

            nSeconds = seconds;
            // The start value shows at once. The first tick comes one second later.
            ShowTime();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            nSeconds--;
            ShowTime();
            // Stops at zero. A start value of zero or less also stops, after one tick.
            if (nSeconds <= 0)
            {
                // The timer is stopped before TimeFinish is raised, so no tick follows even if a
                // handler keeps the control.
                Release();
                OnTimeFinish();
            }
        }

        private void ShowTime()
        {
            // Minutes are not capped: 125 seconds shows "02:05", and 3600 shows "60:00".
            idTxtTime.Text = string.Format("{0:00}:{1:00}", nSeconds / 60, nSeconds % 60);
        }

        #region 事件支持
        public static readonly RoutedEvent TimeFinishEvent = EventManager.RegisterRoutedEvent(
           "TimeFinish", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(WinCountDown));

        [Description("Time Finish")]
        public event RoutedEventHandler TimeFinish
        {
            add
            {
                AddHandler(TimeFinishEvent, value);
            }
            remove
            {
                RemoveHandler(TimeFinishEvent, value);
            }
        }
        protected virtual void OnTimeFinish()
        {
            RaiseEvent(new RoutedEventArgs(TimeFinishEvent));
        }
        #endregion

        public void Release()
        {
            timer.Stop();
        }
    }
}

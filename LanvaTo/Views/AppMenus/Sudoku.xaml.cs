/*
 * A WPF user control that hosts a CDynamicView built from its constructor's size and layout
 * arguments. It turns the view's OpenSubject event into a bubbling SudokuClick routed event
 * carrying the new and previous item. The view is created once in the constructor after
 * InitializeComponent and added to idMainbody. Clicking the root mask button raises a bubbling
 * Close routed event and marks the click handled.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using LanvaTo;
using LanvaTo.Classes;

namespace LanvaTo.Views.AppMenus
{
    /// <summary>
    /// Sudoku.xaml 的交互逻辑
    /// </summary>
    public partial class Sudoku : UserControl
    {
        #region NineListViewControl Control

        private Controls.NineListView.CDynamicView cdView;

        /// <summary>
        /// Omitted arguments fall back to the defaults, e.g. new Sudoku() passes a null provider,
        /// projectType 15, pageSize 9 and row 3 to CDynamicView.
        /// </summary>
        public Sudoku(Controls.NineListView.CDViewCollection dataProvider = null, int projectType = 15, int pageSize = 9, int row = 3,
            double itemWidth = 281, double itemHeight = 136, double iconHeight = 106,
            double homeItemWidth = 145, double homeItemHeight = 145, double homeIconHeight = 105)
        {
            // InitializeComponent must run first so idMainbody exists when ReadyDataSource adds
            // the view.
            InitializeComponent();
            ReadyDataSource(dataProvider, pageSize, row, itemWidth, itemHeight, iconHeight, projectType, homeItemWidth, homeItemHeight, homeIconHeight);
        }
        private void ReadyDataSource(Controls.NineListView.CDViewCollection dataProvider, int pageSize, int row,
            double itemWidth, double itemHeight, double iconHeight, int projectType,
            double homeItemWidth, double homeItemHeight, double homeIconHeight)
        {
            // projectType moves after iconHeight here, following CDynamicView's parameter order
            // rather than the constructor's.
            cdView = new Controls.NineListView.CDynamicView(dataProvider, pageSize, row, itemWidth, itemHeight, iconHeight, projectType,
                homeItemWidth, homeItemHeight, homeIconHeight);
            cdView.VerticalAlignment = VerticalAlignment.Center;
            cdView.HorizontalAlignment = HorizontalAlignment.Center;
            cdView.OpenSubject += cdView_OpenSubject;
            idMainbody.Children.Add(cdView);
        }

        /// <summary>
        /// The values are cast with as, so a value of another type reaches SudokuClick as null
        /// instead of throwing.
        /// </summary>
        void cdView_OpenSubject(object sender, Controls.NineListView.CDVParamRoutedEventArgs<object> e)
        {
            var newValue = e.NewValue as Controls.NineListView.CDViewInfo;
            var oldValue = e.OldValue as Controls.NineListView.CDViewInfo;

            OnSudokuClicked(newValue, oldValue);
        }

        #endregion


        #region 事件支持
        /// <summary>
        /// Bubbling event whose CustomRoutedEventArgs&lt;object&gt; carry the newly opened item and
        /// the previous one.
        /// </summary>
        public static readonly RoutedEvent SudokuClickRoutedEvent = EventManager.RegisterRoutedEvent(
           "SudokuClick", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<object>), typeof(Sudoku));


        [Description("SudokuClickEvent")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<object> SudokuClick
        {
            add
            {
                AddHandler(SudokuClickRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(SudokuClickRoutedEvent, value);
            }
        }
        /// <summary>
        /// oldObj defaults to null for callers that only have the new item.
        /// </summary>
        protected virtual void OnSudokuClicked(object newObj, object oldObj = null)
        {
            var newEventArgs = new CustomRoutedEventArgs<object>(SudokuClickRoutedEvent, newObj, oldObj);
            RaiseEvent(newEventArgs);
        }
        #endregion


        #region 事件支持
        /// <summary>
        /// Raised with plain RoutedEventArgs, and only from the root mask button.
        /// </summary>
        public static readonly RoutedEvent CloseRoutedEvent = EventManager.RegisterRoutedEvent(
           "Close", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(Sudoku));


        [Description("SudokuClickEvent")]
        public event RoutedEventHandler Close
        {
            add
            {
                AddHandler(CloseRoutedEvent, value);
            }
            remove
            {
                RemoveHandler(CloseRoutedEvent, value);
            }
        }
        protected virtual void OnClose()
        {
            var newEventArgs = new RoutedEventArgs(CloseRoutedEvent);
            RaiseEvent(newEventArgs);
        }
        #endregion





        /// <summary>
        /// Handled is set after raising Close so the button's Click does not keep bubbling to
        /// ancestors.
        /// </summary>
        private void idBtnRootMask_Click(object sender, RoutedEventArgs e)
        {
            OnClose();
            e.Handled = true;
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace LanvaTo.Controls.NineListView
{
    /// <summary>
    /// The tiles of one menu level, each placed where CDViewCollection laid it out. A tap on a
    /// tile raises ItemClick with the tile's CDViewInfo as NewValue.
    /// </summary>
    public partial class CDVListView : ItemsControl
    {
        public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent("ItemClick",
            RoutingStrategy.Bubble, typeof(CDViewEvents.ParamRoutedEventHandler<object>), typeof(CDVListView));

        public event CDViewEvents.ParamRoutedEventHandler<object> ItemClick
        {
            add { AddHandler(ItemClickEvent, value); }
            remove { RemoveHandler(ItemClickEvent, value); }
        }

        public CDVListView()
        {
            InitializeComponent();
        }

        private void idItem_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new CDVParamRoutedEventArgs<object>(ItemClickEvent, (sender as FrameworkElement).DataContext, null));
        }
    }
}

using System.Windows;

namespace LanvaTo.Controls.NineListView
{
    public class CDViewEvents
    {
        public delegate void ParamRoutedEventHandler<T>(object sender, CDVParamRoutedEventArgs<T> e);
    }

    /// <summary>
    /// A routed event carrying the new value (the clicked tile) and the old one.
    /// </summary>
    public class CDVParamRoutedEventArgs<T> : RoutedEventArgs
    {
        public T NewValue { get; private set; }
        public T OldValue { get; private set; }

        public CDVParamRoutedEventArgs(RoutedEvent routedEvent, T newValue, T oldValue)
            : base(routedEvent)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}

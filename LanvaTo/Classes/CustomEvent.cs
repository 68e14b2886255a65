using System.Windows;

namespace LanvaTo.Classes.CustomEvent
{
    public delegate void CustomRoutedEventHandler<T>(object sender, CustomRoutedEventArgs<T> e);
}

namespace LanvaTo.Classes
{
    /// <summary>
    /// Routed event arguments with a typed value and, for the menu commands, the previous one.
    /// Senders may pass the value boxed; it is cast to T.
    /// </summary>
    public class CustomRoutedEventArgs<T> : RoutedEventArgs
    {
        public T param { get; private set; }
        public object oldParam { get; private set; }

        public CustomRoutedEventArgs(RoutedEvent routedEvent, object parameter)
            : base(routedEvent)
        {
            param = (T)parameter;
        }

        public CustomRoutedEventArgs(RoutedEvent routedEvent, object parameter, object oldParameter)
            : base(routedEvent)
        {
            param = (T)parameter;
            oldParam = oldParameter;
        }
    }
}

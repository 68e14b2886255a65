using System.Windows;

namespace LanvaTo.Classes.CustomEvent
{
    public delegate void CustomRoutedEventHandler<T>(object sender, CustomRoutedEventArgs<T> e);
}

namespace LanvaTo.Classes
{
    /// <summary>
    /// Routed event arguments with a typed value and, for the menu commands, the previous one.
    /// </summary>
    public class CustomRoutedEventArgs<T> : RoutedEventArgs
    {
        public T param { get; private set; }
        public object oldParam { get; private set; }

        public CustomRoutedEventArgs(RoutedEvent routedEvent, T parameter)
            : base(routedEvent)
        {
            param = parameter;
        }

        public CustomRoutedEventArgs(RoutedEvent routedEvent, T parameter, object oldParameter)
            : base(routedEvent)
        {
            param = parameter;
            oldParam = oldParameter;
        }
    }
}

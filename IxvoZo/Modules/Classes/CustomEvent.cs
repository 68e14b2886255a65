using System.Windows;

namespace IxvoZo.Modules.Classes
{
    /// <summary>
    /// 유저정의 이벤트 핸들러 지정(object 파라메터)
    /// </summary>
    public class CustomEvent
    {
        public delegate void CustomRoutedEventHandler<T>(object sender, CustomRoutedEventArgs<T> e);
    }

    /// <summary>
    /// 유저정의 이벤트 인자
    /// </summary>
    public class CustomRoutedEventArgs<T> : RoutedEventArgs
    {
        /// <summary>
        /// T is only part of the type; the value is stored as object, so handlers cast param
        /// themselves.
        /// </summary>
        private readonly object _Param;
        public object param { get { return _Param; } }

        public CustomRoutedEventArgs(RoutedEvent routedEvent, object parameter)
            : base(routedEvent)
        {
            _Param = parameter;
        }
    }
}

/*
 * Carries one untyped value with a routed event; param returns it as Object, set once in the
 * constructor.
 */
using System;
using System.Windows;

namespace WiSelection
{
    public class ParamRoutedEventArgs<T> : RoutedEventArgs
    {
        private readonly Object _Param;
        public Object param { get { return _Param; } }

        public ParamRoutedEventArgs(RoutedEvent routedEvent, Object parameter)
            : base(routedEvent)
        {
            this._Param = parameter;
        }
    }
}

/*
 * Declares a handler signature that receives a sender and a ParamRoutedEventArgs<T>.
 */
using System.Windows;

namespace WiSelection
{
    public delegate void ParamRoutedEventHandler<T>(object sender, ParamRoutedEventArgs<T> e);
}

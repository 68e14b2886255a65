/*
 * Declares a button whose NormalImage and DownImage dependency properties hold resource paths,
 * with a default style keyed to its own type. Changing either path re-renders the control and runs
 * a callback that resolves the path inside the application package.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvaTo.Controls
{
    public class BmpButton : Button
    {
        public static readonly DependencyProperty NormalImageProperty;
        public static readonly DependencyProperty DownImageProperty;

        static BmpButton()
        {
            NormalImageProperty = DependencyProperty.Register("NormalImage",typeof(string),typeof(BmpButton),new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
            DownImageProperty = DependencyProperty.Register("DownImage", typeof(string), typeof(BmpButton), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(ImageSourceChanged)));
            // Without this override the control would use Button's theme style instead of one
            // keyed to BmpButton.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BmpButton), new FrameworkPropertyMetadata(typeof(BmpButton))); 
        }

        public string NormalImage
        {
            get
            {
                return (string)GetValue(NormalImageProperty);
            }
            set
            {
                SetValue(NormalImageProperty, value);
            }
        }

        public string DownImage
        {
            get
            {
                return (string)GetValue(DownImageProperty);
            }
            set 
            {
                SetValue(DownImageProperty, value);
            }
        }

        private static void ImageSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Uri uriSource = new Uri("pack://application:,,," + (string)e.NewValue, UriKind.Absolute);
            Application.GetResourceStream(uriSource);
        }

    }
}

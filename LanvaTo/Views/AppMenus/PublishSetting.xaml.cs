/*
 * Turns two button clicks into bubbling routed events, one for saving locally and one for saving
 * and uploading. Each event carries the integer type passed to the constructor, so a parent
 * element does the actual work. The CLR event wrappers pass subscriptions through to AddHandler
 * and RemoveHandler on the registered routed events.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LanvaTo.Classes;
using LanvaTo.Classes.CustomEvent;

namespace LanvaTo.Views.AppMenus
{
    /// <summary>
    /// PublishSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PublishSetting : UserControl
    {
        /// <summary>
        /// Set once in the constructor and sent unchanged as the payload of both events.
        /// </summary>
        private int nType;

        /// <summary>
        /// The event bubbles from this control up through its ancestors until a handler marks it
        /// handled.
        /// </summary>
        public static readonly RoutedEvent save2LocalRoutedEvent = EventManager.RegisterRoutedEvent("save2LocalEvent", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<int>), typeof(PublishSetting));

        public static readonly RoutedEvent save2UploadRoutedEvent = EventManager.RegisterRoutedEvent("save2UploadEvent", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<int>), typeof(PublishSetting));

        [Description("save2LocalEvent")]
        public event CustomRoutedEventHandler<int> save2LocalEvent
        {
            add { AddHandler(save2LocalRoutedEvent, value); }
            remove { RemoveHandler(save2LocalRoutedEvent, value); }
        }

        protected virtual void Onsave2LocalEvent(int type)
        {
            // Only the type value travels with the event; the third argument is null.
            CustomRoutedEventArgs<int> args = new CustomRoutedEventArgs<int>(save2LocalRoutedEvent, type, null);
            RaiseEvent(args);
        }

        [Description("save2UploadEvent")]
        public event CustomRoutedEventHandler<int> save2UploadEvent
        {
            add { AddHandler(save2UploadRoutedEvent, value); }
            remove { RemoveHandler(save2UploadRoutedEvent, value); }
        }

        protected virtual void OnSave2UploadEvent(int type)
        {
            CustomRoutedEventArgs<int> args = new CustomRoutedEventArgs<int>(save2UploadRoutedEvent, type, null);
            RaiseEvent(args);
        }

        public PublishSetting(int type)
        {
            InitializeComponent();
            nType = type;
        }

        /// <summary>
        /// A control built with type 3 raises save2LocalEvent carrying 3.
        /// </summary>
        private void idBtnSaveLocal_Click_1(object sender, RoutedEventArgs e)
        {
            Onsave2LocalEvent(nType);
        }

        private void idBtnSaveUpload_Click_1(object sender, RoutedEventArgs e)
        {
            OnSave2UploadEvent(nType);
        }

        /// <summary>
        /// Does nothing; the upload event is raised only from the Click handler.
        /// </summary>
        private void idBtnSaveUpload_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}

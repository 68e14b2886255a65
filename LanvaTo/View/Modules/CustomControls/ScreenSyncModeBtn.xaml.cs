/*
 * A user control that shows a text label on a colored grid, with both exposed as dependency
 * properties that its own elements bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvaTo.View.Modules.CustomControls
{
    /// <summary>
    /// ScreenSyncModeBtn.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenSyncModeBtn : UserControl
    {
        public ScreenSyncModeBtn()
        {
            InitializeComponent();
            // Making the control its own data context lets the path-only bindings below resolve
            // against its Text and BackgroundColor; a data context assigned from outside would
            // replace this and break them.
            this.DataContext = this;

            idGrid.SetBinding(Panel.BackgroundProperty, "BackgroundColor");
            idText.SetBinding(TextBlock.TextProperty, "Text");
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ScreenSyncModeBtn), new PropertyMetadata(null));

        public Brush BackgroundColor
        {
            get
            {
                return (Brush)GetValue(BackgroundColorProperty);
            }
            set
            {
                SetValue(BackgroundColorProperty, value);
            }
        }

        /// <summary>
        /// Until set, the grid background is black.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
    DependencyProperty.Register("BackgroundColor", typeof(Brush), typeof(ScreenSyncModeBtn),
        new PropertyMetadata(new SolidColorBrush(Colors.Black)));
    }
}

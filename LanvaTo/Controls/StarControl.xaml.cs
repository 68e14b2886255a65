using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvaTo.Controls
{
    /// <summary>
    /// StarControl.xaml 的交互逻辑
    /// </summary>
    public partial class StarControl : UserControl
    {
        public string diamondcount
        {
            get { return (string)GetValue(diamondcountProperty); }
            set { SetValue(diamondcountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for diamondcount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty diamondcountProperty =
            DependencyProperty.Register("diamondcount", typeof(string), typeof(StarControl));


        public string goldencount
        {
            get { return (string)GetValue(goldencountProperty); }
            set { SetValue(goldencountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for goldencount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty goldencountProperty =
            DependencyProperty.Register("goldencount", typeof(string), typeof(StarControl));



        public string suncount
        {
            get { return (string)GetValue(suncountProperty); }
            set { SetValue(suncountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for suncount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty suncountProperty =
            DependencyProperty.Register("suncount", typeof(string), typeof(StarControl));




        public string mooncount
        {
            get { return (string)GetValue(mooncountProperty); }
            set { SetValue(mooncountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for mooncount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty mooncountProperty =
            DependencyProperty.Register("mooncount", typeof(string), typeof(StarControl));


        public string starcount
        {
            get { return (string)GetValue(starcountProperty); }
            set { SetValue(starcountProperty, value); }
        }

        // Using a DependencyProperty as the backing store for starcount.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty starcountProperty =
            DependencyProperty.Register("starcount", typeof(string), typeof(StarControl));



        /// <summary>
        /// Only a change to this value redraws the badge. The count properties have no change
        /// callback, so set them first and then give setstar a different value.
        /// </summary>
        public string setstar
        {
            get { return (string)GetValue(setstarProperty); }
            set { SetValue(setstarProperty, value); }
        }

        // Using a DependencyProperty as the backing store for setstar.  This enables animation, styling, binding, etc...
        //发送设置星星命令
        public static readonly DependencyProperty setstarProperty =
            DependencyProperty.Register("setstar", typeof(string), typeof(StarControl),new PropertyMetadata(SetStarChanged));



        public StarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置星星
        /// </summary>
        private static void SetStarChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because this callback is registered only on StarControl.
            StarControl currentobj = (StarControl)sender;

            // A null count reads as zero. Text that is not a whole number throws FormatException
            // and leaves the badge unchanged.
            int diamond = Convert.ToInt32((string)currentobj.GetValue(diamondcountProperty));
            int golden = Convert.ToInt32((string)currentobj.GetValue(goldencountProperty));
            int sun = Convert.ToInt32((string)currentobj.GetValue(suncountProperty));
            int moon = Convert.ToInt32((string)currentobj.GetValue(mooncountProperty));
            int star = Convert.ToInt32((string)currentobj.GetValue(starcountProperty));

            int sumvalue = diamond + golden + sun + moon + star;
            // Above ten items in total the height doubles. For example, 6 stars and 5 moons make
            // 11 and give 28, while 10 or fewer give 14.
            if (sumvalue > 10)
            {
                currentobj.Height = 28;
            }
            else
            {
                currentobj.Height = 14;
            }

            // Clearing before the zero check means an all-zero update leaves no old StarItem
            // behind.
            currentobj.idGrid.Children.Clear();
            // With every count zero the badge collapses and takes no layout space, though the
            // height above is still applied.
            if (diamond == 0 && golden == 0 && sun == 0 && moon == 0 && star == 0)
            {
                currentobj.Visibility = Visibility.Collapsed;

            }
            else
            {
                StarItem current = new StarItem(diamond, golden, sun, moon, star);
                currentobj.idGrid.Children.Add(current);
                currentobj.Visibility = Visibility.Visible;

            }



        }
    }
}

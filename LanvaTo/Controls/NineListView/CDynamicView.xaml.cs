/*
 * Shows a paged grid of CDViewInfo tiles in idSubjectList and lets the user select tiles, move
 * into a tile's Children, move back up, or open a tile through a routed event. Layout sizes are
 * dependency properties. The root CDViewCollection is either built from CDVModuleFilePath (in the
 * default constructor and whenever the path changes) or handed to the parameter constructor. Each
 * click goes to idSubjectList_ItemClick_1, which applies the selection rules in UpdateItemState,
 * swaps ItemsSource between the root list and a child collection while resizing the grid with
 * SetListViewSize, or raises OpenSubject. The three instance fields carry state between these
 * calls.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LanvaTo.Classes;
using LanvaTo.Controls.NineListView;

namespace LanvaTo.Controls.NineListView
{
    /// <summary>
    /// CDynamicView.xaml 的交互逻辑
    /// </summary>
    public partial class CDynamicView : UserControl
    {
        /// <summary>
        /// Root list of the grid. It is shown at start and again whenever a Type 3 tile is clicked
        /// at a level with no grandparent, and it is also the sibling list for items without a
        /// Parent.
        /// </summary>
        CDViewCollection moduleDataList = null;

        /// <summary>
        /// Last tile whose click ran to the end of the handler; early returns leave it unchanged.
        /// </summary>
        private CDViewInfo currentDataInfo = null;
        /// <summary>
        /// Tile sent as extra data with OpenSubject. A click on a group 1 tile sets it to that
        /// tile's Previous, and UpdateItemState sets it to the group 1 sibling that was selected
        /// before.
        /// </summary>
        private CDViewInfo originDataInfo = null;

        #region Dependency Property

        // Using a DependencyProperty as the backing store for CDVPageSize.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVPageSizeProperty =
            DependencyProperty.Register("CDVPageSize", typeof(int),
            typeof(CDynamicView), new FrameworkPropertyMetadata(9,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVPageSizeChanged));
        // 页面总条数
        public int CDVPageSize
        {
            get
            {
                return (int)GetValue(CDVPageSizeProperty);
            }
            set
            {
                SetValue(CDVPageSizeProperty, value);
            }
        }



        /// <summary>
        /// Only casts the sender, so a new page size is not applied at once; it is read the next
        /// time the collection is built or a click resizes the grid with CDVPageSize / CDVRows
        /// columns.
        /// </summary>
        private static void CDVPageSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVRows.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVRowsProperty =
            DependencyProperty.Register("CDVRows", typeof(int),
            typeof(CDynamicView), new FrameworkPropertyMetadata(3,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVRowsChanged));
        // 行数
        public int CDVRows
        {
            get
            {
                // Used as the divisor for the column count, so with the default 9 and 3 the grid
                // is 3 by 3; a row count of 0 makes the integer division throw
                // DivideByZeroException.
                return (int)GetValue(CDVRowsProperty);
            }
            set
            {
                SetValue(CDVRowsProperty, value);
            }
        }
        /// <summary>
        /// Like the other size callbacks, this only casts the sender; the row count is read again
        /// only in the constructor and in the click handler.
        /// </summary>
        private static void CDVRowsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }



        // Using a DependencyProperty as the backing store for CDVItemWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVItemWidthProperty =
            DependencyProperty.Register("CDVItemWidth", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata((double)290,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVItemWidthChanged));
        // 子项宽度
        public double CDVItemWidth
        {
            get
            {
                return (double)GetValue(CDVItemWidthProperty);
            }
            set
            {
                SetValue(CDVItemWidthProperty, value);
            }
        }
        /// <summary>
        /// Item width and height are used for every level below the root; the root level uses the
        /// home sizes instead.
        /// </summary>
        private static void CDVItemWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVItemHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVItemHeightProperty =
            DependencyProperty.Register("CDVItemHeight", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata((double)145,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVItemHeightChanged));
        // 子项高度
        public double CDVItemHeight
        {
            get
            {
                return (double)GetValue(CDVItemHeightProperty);
            }
            set
            {
                SetValue(CDVItemHeightProperty, value);
            }
        }
        private static void CDVItemHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVIconHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVIconHeightProperty =
            DependencyProperty.Register("CDVIconHeight", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata((double)115,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVIconHeightChanged));
        // 图标区域高度
        public double CDVIconHeight
        {
            get
            {
                return (double)GetValue(CDVIconHeightProperty);
            }
            set
            {
                SetValue(CDVIconHeightProperty, value);
            }
        }
        private static void CDVIconHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVHomeItemWidth.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVHomeItemWidthProperty =
            DependencyProperty.Register("CDVHomeItemWidth", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata(((double)0),
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVHomeItemWidthChanged));
        // 首页子项宽度
        public double CDVHomeItemWidth
        {
            get
            {
                // Defaults to 0. The parameter constructor first copies the item width in here and
                // then overwrites it only when a positive home width is given, so the root level
                // falls back to the item size.
                return (double)GetValue(CDVHomeItemWidthProperty);
            }
            set
            {
                SetValue(CDVHomeItemWidthProperty, value);
            }
        }



        private static void CDVHomeItemWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVHomeItemHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVHomeItemHeightProperty =
            DependencyProperty.Register("CDVHomeItemHeight", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata((double)0,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVHomeItemHeightChanged));
        // 首页子项高度
        public double CDVHomeItemHeight
        {
            get
            {
                return (double)GetValue(CDVHomeItemHeightProperty);
            }
            set
            {
                SetValue(CDVHomeItemHeightProperty, value);
            }
        }
        private static void CDVHomeItemHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }

        // Using a DependencyProperty as the backing store for CDVHomeIconHeight.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVHomeIconHeightProperty =
            DependencyProperty.Register("CDVHomeIconHeight", typeof(double),
            typeof(CDynamicView), new FrameworkPropertyMetadata((double)0,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVHomeIconHeightChanged));
        // 首页子项图标区域高度
        public double CDVHomeIconHeight
        {
            get
            {
                return (double)GetValue(CDVHomeIconHeightProperty);
            }
            set
            {
                SetValue(CDVHomeIconHeightProperty, value);
            }
        }
        private static void CDVHomeIconHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
        }


        // Using a DependencyProperty as the backing store for CDVModuleFilePath.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CDVModuleFilePathProperty =
            DependencyProperty.Register("CDVModuleFilePath", typeof(string),
            typeof(CDynamicView), new FrameworkPropertyMetadata(string.Empty,
            FrameworkPropertyMetadataOptions.AffectsRender,
            CDVModuleFilePathChanged));
        /// <summary>
        /// Setting this replaces the root list and resets the view to it, dropping any child level
        /// that was shown.
        /// </summary>
        public string CDVModuleFilePath
        {
            get
            {
                return (string)GetValue(CDVModuleFilePathProperty);
            }
            set
            {
                SetValue(CDVModuleFilePathProperty, value);
            }
        }
        /// <summary>
        /// Loads the list from the new path with the sizes set so far, as the constructor ran
        /// before any property was set.
        /// </summary>
        private static void CDVModuleFilePathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CDynamicView CDV = (CDynamicView)sender;
            // Only the sizes already set when the path changes are passed in; a size set
            // afterwards does not reach this collection, so in markup the sizes belong before the
            // path.
            CDV.moduleDataList = new CDViewCollection(CDV.CDVModuleFilePath, CDV.CDVPageSize,
                CDV.CDVItemWidth, CDV.CDVItemHeight, CDV.CDVIconHeight, 15,
                CDV.CDVHomeItemWidth, CDV.CDVHomeItemHeight, CDV.CDVHomeIconHeight, "");
            // Rebinds the grid to the new root list without calling SetListViewSize, so the
            // current width and height stay as they are.
            CDV.idSubjectList.ItemsSource = CDV.moduleDataList;
        }
        #endregion
        #region Routed Event
        /// <summary>
        /// Bubble routing lets any ancestor element handle OpenSubject without holding a reference
        /// to this control.
        /// </summary>
        public static readonly RoutedEvent OpenSubjectEvent = EventManager.RegisterRoutedEvent("OpenSubject",
            RoutingStrategy.Bubble,
            typeof(CDViewEvents.ParamRoutedEventHandler<object>),
            typeof(CDynamicView));

        [System.ComponentModel.Description("Open Subject")]
        public event CDViewEvents.ParamRoutedEventHandler<Object> OpenSubject
        {
            // The add and remove accessors pass handlers to the routed event system instead of
            // storing them in a delegate field.
            add { AddHandler(OpenSubjectEvent, value); }
            remove { RemoveHandler(OpenSubjectEvent, value); }
        }
        #endregion

        public CDynamicView()
        {
            InitializeComponent();
            // Dependency properties still hold their defaults here, so this list is built from the
            // default sizes and path; setting CDVModuleFilePath later replaces it.
            moduleDataList = new CDViewCollection(this.CDVModuleFilePath, this.CDVPageSize,
                this.CDVItemWidth, this.CDVItemHeight, this.CDVIconHeight, 15,
                this.CDVHomeItemWidth, this.CDVHomeItemHeight, this.CDVHomeIconHeight, "");
            idSubjectList.ItemsSource = moduleDataList;
        }

        /// <summary>
        /// Builds the control around a collection supplied by the caller, which may be null, and
        /// sizes the grid once from the arguments. projectType is not forwarded anywhere in this
        /// constructor.
        /// </summary>
        public CDynamicView(CDViewCollection dataProvider = null, int pageSize = 9,
            int row = 3,
          double itemWidth = 290, double itemHeight = 145, double iconHeight = 115, int projectType = 15,
              double homeItemWidth = 0, double homeItemHeight = 0, double homeIconHeight = 0)
        {
            InitializeComponent();
            CDVPageSize = pageSize;
            CDVRows = row;
            CDVItemWidth = itemWidth;
            CDVItemHeight = itemHeight;
            CDVIconHeight = iconHeight;
            // Home sizes start as the item sizes so that a 0 home argument means the root uses the
            // same tiles as the child levels.
            CDVHomeItemWidth = itemWidth;
            CDVHomeItemHeight = itemHeight;
            CDVHomeIconHeight = iconHeight;
            if (homeItemWidth > 0)
            {
                CDVHomeItemWidth = homeItemWidth;
            }
            if (homeItemHeight > 0)
            {
                CDVHomeItemHeight = homeItemHeight;
            }

            if (homeIconHeight > 0)
            {
                CDVHomeIconHeight = homeIconHeight;
            }

            // Worked example with the defaults: 3 rows and 9 / 3 = 3 columns of 290 by 145 tiles.
            // Integer division drops any remainder, so a page size of 10 with 3 rows still gives 3
            // columns.
            SetListViewSize(row, pageSize / row, homeItemWidth == 0 ? itemWidth : homeItemWidth, homeItemHeight == 0 ? itemHeight : homeItemHeight);

            moduleDataList = dataProvider;
            idSubjectList.ItemsSource = moduleDataList;
        }

        private void SetListViewSize(int row, int col, double itemwidth, double itemheight)
        {
            // Equal width and height, meaning square tiles, hide both header rectangles; any other
            // shape shows them.
            if (itemwidth == itemheight)
            {
                rectHead1.Visibility = Visibility.Collapsed;
                rectHead2.Visibility = Visibility.Collapsed;
            }
            else
            {
                rectHead1.Visibility = Visibility.Visible;
                rectHead2.Visibility = Visibility.Visible;
            }

            double width = 0, height = 0;
            double itemOffsetX = 10, itemOffsetY = 10;

            // Each tile is given a 10 pixel gap. With 3 columns of 290 this is 3 * 10 + 3 * 290 =
            // 900 wide, and with 3 rows of 145 it is 3 * 10 + 3 * 145 = 465 high.
            width = col * itemOffsetX + col * itemwidth;
            height = row * itemOffsetY + row * itemheight;

            // The background and the list get the same size so the tiles line up with it, and
            // centring keeps the grid in the middle of a larger parent.
            idBackground.Width = width;
            idBackground.Height = height;

            idSubjectList.Width = width;
            idSubjectList.Height = height;
            idSubjectList.VerticalAlignment = VerticalAlignment.Center;
            idSubjectList.HorizontalAlignment = HorizontalAlignment.Center;
        }

        protected virtual void OnOpenSubject(Object param)
        {
            // The event carries the clicked tile as its parameter and originDataInfo as its second
            // value, so handlers see whatever the last selection step stored there.
            CDVParamRoutedEventArgs<Object> paramRoutedEventArgs = new CDVParamRoutedEventArgs<object>(OpenSubjectEvent, param, this.originDataInfo);
            this.RaiseEvent(paramRoutedEventArgs);
        }

        /// <summary>
        /// Returns false when the click must be refused. The siblings are the parent's Children, or
        /// the root list when the tile has no Parent.
        /// </summary>
        private bool UpdateItemState(CDViewInfo data, bool isReset = false)
        {
            ObservableCollection<CDViewInfo> dataCollection = null;
            if (data.Parent != null)
            {
                dataCollection = data.Parent.Children;
            }
            else
            {
                dataCollection = moduleDataList;
            }

            for (int i = 0; i < dataCollection.Count; ++i)
            {
                // For a tile whose GroupType has bit 1 set, every sibling whose GroupType is
                // exactly 1 is deselected. The selected one is remembered as originDataInfo first;
                // if several are selected, the last one in the list wins.
                if ((data.GroupType & 1) == 1)
                {
                    if (dataCollection[i].GroupType == 1)
                    {
                        if (dataCollection[i].IsSelect)
                        {
                            originDataInfo = dataCollection[i];
                        }
                        dataCollection[i].IsSelect = false;
                    }
                }
                else if (data.GroupType == 2)
                {
                    if (dataCollection[i].IsSelect)
                    {
                        if (dataCollection[i].Index != data.Index)
                        {
                            if (dataCollection[i].WarningMsg != "")
                            {
                                MessageBox.Show(dataCollection[i].WarningMsg, CommonData.msgTitle, MessageBoxButton.OK);
                            }
                            return false;
                        }
                    }
                }
            }

            // Also reached when the list is empty or when the GroupType is neither odd nor 2.
            return true;
        }

        private void idSubjectList_ItemClick_1(object sender, CDVParamRoutedEventArgs<object> e)
        {
            // e.NewValue must be a CDViewInfo; anything else leaves data null, and the next line
            // then throws.
            CDViewInfo data = e.NewValue as CDViewInfo;
            // Type 4 tiles ignore clicks completely: no selection change, no navigation, and
            // currentDataInfo stays as it was.
            if (data.Type == 4)
            {
                return;
            }
            // Selection rules and the Enable check apply only when both GroupType and Type are
            // non-zero; any other tile goes straight to navigation even when it is disabled.
            if (data.GroupType != 0 && data.Type != 0)
            {
                if (!data.Enable)
                {
                    return;
                }
                // In this handler only group 2 goes through UpdateItemState. A tile with bit 1 set
                // is always marked selected and takes its Previous as originDataInfo.
                if ((data.GroupType & 1) == 1)
                {
                    data.IsSelect = true;
                    originDataInfo = data.Previous;
                }
                else if (data.GroupType == 2)
                {
                    if (!UpdateItemState(data, false))
                    {
                        return;
                    }

                    // A group 2 tile switches between selected and not selected, but only after no
                    // other sibling is found selected.
                    data.IsSelect = !data.IsSelect;
                }
            }

            if (data.Type == 2)
            {
                // OnOpenSubject runs after the selection step above, so the event sees the
                // originDataInfo just set by this click.
                this.OnOpenSubject(data);
            }
            else if (data.Type == 3)
            {
                if (data.Parent != null && data.Parent.Parent != null)
                {
                    // With a grandparent, the view moves to the level that holds this tile's
                    // parent and keeps the current tile size.
                    idSubjectList.ItemsSource = data.Parent.Parent.Children;
                }
                else
                {
                    // Without a grandparent, the view goes back to the root list and resizes the
                    // grid to the home sizes.
                    SetListViewSize(CDVRows, CDVPageSize / CDVRows, CDVHomeItemWidth, CDVHomeItemHeight);
                    idSubjectList.ItemsSource = moduleDataList;
                }
            }
            else
            {
                // Any other Type moves into the tile's children when it has some and resizes to
                // the item sizes. A tile with no children changes nothing except currentDataInfo.
                if (data.Children.Count > 0)
                {
                    SetListViewSize(CDVRows, CDVPageSize / CDVRows, CDVItemWidth, CDVItemHeight);
                    idSubjectList.ItemsSource = data.Children;
                }
            }
            currentDataInfo = data;
        }
    }

}

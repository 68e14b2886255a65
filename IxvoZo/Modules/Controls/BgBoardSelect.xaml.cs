/*
 * Pop-up panel for choosing a board background type, placed at a given horizontal offset and
 * width. Four toggle buttons correspond to the EMarkerControl type constants. Checking one raises
 * the bubbling SelectCompleted event carrying that type, and unchecking any of them raises
 * CloseBlackBoard. A mouse press on the mask raises ToolBarClose. All three are registered routed
 * events exposed through add/remove accessors, so parents listen with AddHandler or XAML
 * attributes. The constructor pre-checks the button for the current type.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using IxvoZo.Modules.Classes;

namespace IxvoZo.Modules.Controls
{
    /// <summary>
    /// BgBoardSelect.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BgBoardSelect : UserControl
    {
        /// <summary>
        /// pos_x and _width come from the constructor, while pos_y is a fixed top offset. All three
        /// are applied to idBGBoardArea on Loaded.
        /// </summary>
        private double pos_x;
        private double pos_y = 31;
        private double _width;

        /// <summary>
        /// 선택 완료 이벤트 선언
        /// </summary>
        [Description("Select Completed")]
        public event CustomEvent.CustomRoutedEventHandler<int> SelectCompleted
        {
            add
            {
                this.AddHandler(SelectCompletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(SelectCompletedEvent, value);
            }
        }

        /// <summary>
        ///  바탕판 변경 이벤트 핸들러
        /// </summary>
        protected virtual void OnSelectCompleted(int param)
        {
            // The int is stored boxed in the args' object param, so handlers read it back by
            // casting param.
            var routedEventArgs = new CustomRoutedEventArgs<int>(SelectCompletedEvent, param);
            this.RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// 툴바 선택 이벤트 - 외부 이벤트 호출
        /// </summary>
        public static readonly RoutedEvent SelectCompletedEvent = EventManager.RegisterRoutedEvent("SelectCompleted",
            RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<int>), typeof(BgBoardSelect));

        /// <summary>
        /// 툴바 닫기 선언
        /// </summary>
        [Description("Select Completed")]
        public event CustomEvent.CustomRoutedEventHandler<ToolPenInfo> ToolBarClose
        {
            add
            {
                this.AddHandler(ToolBarCloseEvent, value);
            }
            remove
            {
                this.RemoveHandler(ToolBarCloseEvent, value);
            }
        }

        /// <summary>
        /// 툴바 닫기 이벤트 핸들러
        /// </summary>
        protected virtual void OnToolBarClose()
        {
            // ToolBarClose carries no data: param is null despite the ToolPenInfo type argument.
            var routedEventArgs = new CustomRoutedEventArgs<ToolPenInfo>(ToolBarCloseEvent, null);
            this.RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// 툴바 닫기 이벤트 - 외부 이벤트 호출
        /// </summary>
        public static readonly RoutedEvent ToolBarCloseEvent = EventManager.RegisterRoutedEvent("ToolBarClose",
            RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<ToolPenInfo>), typeof(BgBoardSelect));


        /// <summary>
        /// 선택 이벤트 선언
        /// </summary>
        [Description("Close Blackboard")]
        public event CustomEvent.CustomRoutedEventHandler<ToolPenInfo> CloseBlackBoard
        {
            add
            {
                this.AddHandler(CloseBlackBoardEvent, value);
            }
            remove
            {
                this.RemoveHandler(CloseBlackBoardEvent, value);
            }
        }

        /// <summary>
        /// 선택 이벤트 핸들러
        /// </summary>
        protected virtual void OnCloseBlackBoard()
        {
            // CloseBlackBoard likewise passes a null param.
            var routedEventArgs = new CustomRoutedEventArgs<ToolPenInfo>(CloseBlackBoardEvent, null);
            this.RaiseEvent(routedEventArgs);
        }

        /// <summary>
        /// 블랙보드 이벤트 - 외부 이벤트 호출
        /// </summary>
        public static readonly RoutedEvent CloseBlackBoardEvent = EventManager.RegisterRoutedEvent("CloseBlackBoard",
            RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<ToolPenInfo>), typeof(BgBoardSelect));

        /// <summary>
        /// bgType defaults to -1, which matches none of the cases, so no button starts checked.
        /// </summary>
        public BgBoardSelect(int bgType = -1, double posx = 0, double width = 175)
        {
            pos_x = posx;
             _width = width;
            InitializeComponent();

            // Setting IsChecked here runs that button's Checked handler, which raises
            // SelectCompleted while the control is still being constructed and has no parent for
            // the event to bubble to.
            switch (bgType)
            {
                case EMarkerControl.Type_Matts:
                    idBtnMatts.IsChecked = true;
                    break;
                case EMarkerControl.Type_Abc:
                    idBtnAbc.IsChecked = true;
                    break;
                case EMarkerControl.Type_123:
                    idBtn123.IsChecked = true;
                    break;
                case EMarkerControl.Type_Stave:
                    idBtnStave.IsChecked = true;
                    break;
                default:
                    break;
            }
        
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // These attached properties only position idBGBoardArea if its parent is a Canvas.
            idBGBoardArea.Width = _width;
            Canvas.SetTop(idBGBoardArea, pos_y);
            Canvas.SetLeft(idBGBoardArea, pos_x);
        }

        /// <summary>
        /// Any mouse button pressed on the mask closes the toolbar.
        /// </summary>
        private void idMask_MouseDown(object sender, MouseButtonEventArgs e)
        {
            OnToolBarClose();
        }

        private void idBtnMatts_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // The EMarkerControl constant passed here is what the listening parent receives as
            // param.
            OnSelectCompleted(EMarkerControl.Type_Matts);
        }

        private void idBtnMatts_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every Unchecked handler raises the same CloseBlackBoard event without saying which
            // type was cleared.
            OnCloseBlackBoard();
        }

        private void idBtnAbc_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnSelectCompleted(EMarkerControl.Type_Abc);
        }

        private void idBtnAbc_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnCloseBlackBoard();
        }

        private void idBtn123_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnSelectCompleted(EMarkerControl.Type_123);
        }

        private void idBtn123_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnCloseBlackBoard();
        }

        private void idBtnStave_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnSelectCompleted(EMarkerControl.Type_Stave);
        }

        private void idBtnStave_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            OnCloseBlackBoard();
        }
    }
}

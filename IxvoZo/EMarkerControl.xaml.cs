/*
 * Hosts seven kinds of drawing board and a screen recorder inside one user control. Each board is
 * a Blackboard built with its type code. It is created on first use and then kept, and only the
 * board whose code sits in nCurBoardType is attached to idBoard. The toggle buttons, the
 * background-selection bar and each board's own close request all route through ChangeBlackboard.
 * That method closes the selection bar, syncs the toggle buttons, detaches the old board, attaches
 * the new one and reapplies the stored tool-button state. Recording goes through RecInvokeAPI into
 * a random temporary .mp4, with a one-second DispatcherTimer showing elapsed time; the stop button
 * raises OnRecCompleted with that file's path, whereas StopScreenRec deletes it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using IxvoZo.Modules.Classes;
using System.IO;
using IxvoZo.Modules.Controls;

using System.Windows.Media;
using System.Drawing.Imaging;

namespace IxvoZo
{
    /// <summary>
    /// EMarkerControl.xaml 的交互逻辑
    /// </summary>
    public partial class EMarkerControl : System.Windows.Controls.UserControl
    {
        #region 工具对象
        /// <summary>
        /// Board type codes stored in nCurBoardType and passed to the Blackboard constructor, where
        /// -1 means no board. Codes 0–2 each have their own toggle button, while codes 3–6 are the
        /// background boards picked from BgBoardSelect and share btnBackgroundBoard.
        /// </summary>
        public const int Type_BlackBoard = 0;
        public const int Type_GlassBoard = 1;
        public const int Type_WhiteBoard = 2;
        public const int Type_Matts = 3;
        public const int Type_Abc = 4;
        public const int Type_123 = 5;
        public const int Type_Stave = 6;
        #endregion

        #region EMarker对象
        /// <summary>
        /// Each board field stays null until its board is first shown. After that the instance is
        /// kept and reused, because removing a board only detaches it from idBoard.
        /// </summary>
        private Blackboard blackboard = null;
        private Blackboard glassboard = null;
        private Blackboard whiteboard = null;
        private Blackboard bg_mattsBoard = null;
        private Blackboard bg_abcBoard = null;
        private Blackboard bg_123Board = null;
        private Blackboard bg_staveBoard = null;
        /// <summary>
        /// Non-null only while the background selection bar exists; every path that takes the bar
        /// out of idBGToolBarGrid also sets this back to null.
        /// </summary>
        private BgBoardSelect bgToolBar = null;//背景板
        /// <summary>
        /// Created once, on the first StartRecTimer call.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer recTimer = null;
        /// <summary>
        /// Seconds shown in the recording status text. Ticks stop while paused, so this counts
        /// recorded time rather than wall time, and it returns to 0 only when a recording stops.
        /// </summary>
        private int secCount = 0;
        /// <summary>
        /// Code of the board currently attached, or -1 when none is shown.
        /// </summary>
        private int nCurBoardType = -1;

        /// <summary>
        /// Remembered so that ChangeBlackboard can give a newly shown board the same button enable
        /// state as the last SetEmarkerToolBar call.
        /// </summary>
        private bool EnableToolsBtn = true;
        /// <summary>
        /// Set anew by each StartScreenRec. It stays empty until the first recording starts, and
        /// CopyTemp2FilePath refuses an empty value.
        /// </summary>
        private string tempFilePath = "";

        /// <summary>
        /// 录制完成事件
        /// </summary>
        public static readonly RoutedEvent OnRecCompletedEvent = EventManager.RegisterRoutedEvent("OnRecCompleted", RoutingStrategy.Bubble, typeof(Modules.Classes.CustomEvent.CustomRoutedEventHandler<string>), typeof(EMarkerControl));

        /// <summary>
        /// 录制完成事件
        /// </summary>
        [Description("Rec Completed")]
        public event Modules.Classes.CustomEvent.CustomRoutedEventHandler<string> 
            OnRecCompleted { add { this.AddHandler(OnRecCompletedEvent, value); } remove { this.RemoveHandler(OnRecCompletedEvent, value); } }
        
        /// <summary>
        /// Wraps the payload in CustomRoutedEventArgs tagged with OnRecCompletedEvent, so the event
        /// bubbles up to handlers on ancestor elements.
        /// </summary>
        protected virtual void OnRecCompletedHandler(object param)
        {
            Modules.Classes.CustomRoutedEventArgs<string> events = new Modules.Classes.CustomRoutedEventArgs<string>(EMarkerControl.OnRecCompletedEvent,param);
            this.RaiseEvent(events);
        }

        public EMarkerControl()
        {
            InitializeComponent();
        }

        public bool isBoard()
        {
            // True for any stored type other than -1, even a code outside 0–6 that was passed to
            // Showboard.
            if (nCurBoardType != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The enable state and tools-bar visibility are applied only to the board showing now. A
        /// board shown later gets the stored enable state from ChangeBlackboard, but its tools-bar
        /// visibility is not set again there.
        /// </summary>
        public void SetEmarkerToolBar(bool value)
        {
            EnableToolsBtn = value;
            SetToolBarBtnEnable(EnableToolsBtn);
            SetToolsGridVisible(value);
            SetBlackboardToolVisible(value);
        }

        private void SetToolsGridVisible(bool value)
        {
            // Hidden rather than Collapsed, so both grids keep their layout space while invisible.
            if (value)
            {
                idBGToolBarGrid.Visibility = Visibility.Visible;
                gridToolBar.Visibility = Visibility.Visible;
            }
            else
            {
                idBGToolBarGrid.Visibility = Visibility.Hidden;
                gridToolBar.Visibility = Visibility.Hidden;
            }
        }

        public void ResetBoardStatus()
        {
            // Clears the ink of the current board only. The instance itself is kept, so reopening
            // that type later shows an empty canvas.
            switch (nCurBoardType)
            {
                case Type_BlackBoard:
                    blackboard.idInkCanvas.ClearAll();
                    break;
                case Type_GlassBoard:
                    glassboard.idInkCanvas.ClearAll();
                    break;
                case Type_WhiteBoard:
                    whiteboard.idInkCanvas.ClearAll();
                    break;
                case Type_Matts:
                    bg_mattsBoard.idInkCanvas.ClearAll();
                    break;
                case Type_Abc:
                    bg_abcBoard.idInkCanvas.ClearAll();
                    break;
                case Type_123:
                    bg_123Board.idInkCanvas.ClearAll();
                    break;
                case Type_Stave:
                    bg_staveBoard.idInkCanvas.ClearAll();
                    break;
                default:
                    break;
            }
            // Closes the board after clearing it. With no board current, this call only removes
            // the selection bar, if one is open.
            ChangeBlackboard(-1);
        }

        private void SetBlackboardToolVisible(bool value)
        {
            // Does nothing when no board is current.
            switch (nCurBoardType)
            {
                case Type_BlackBoard:
                    blackboard.SetToolsBarVisible(value);
                    break;
                case Type_GlassBoard:
                    glassboard.SetToolsBarVisible(value);
                    break;
                case Type_WhiteBoard:
                    whiteboard.SetToolsBarVisible(value);
                    break;
                case Type_Matts:
                    bg_mattsBoard.SetToolsBarVisible(value);
                    break;
                case Type_Abc:
                    bg_abcBoard.SetToolsBarVisible(value);
                    break;
                case Type_123:
                    bg_123Board.SetToolsBarVisible(value);
                    break;
                case Type_Stave:
                    bg_staveBoard.SetToolsBarVisible(value);
                    break;
                default:
                    break;
            }
        }

        private void SetToolBarBtnEnable(bool value)
        {
            // Does nothing when no board is current. ChangeBlackboard calls this after each show,
            // which is how EnableToolsBtn reaches a board created later.
            switch (nCurBoardType)
            {
                case Type_BlackBoard:
                    blackboard.SetButtonEnable(value);
                    break;
                case Type_GlassBoard:
                    glassboard.SetButtonEnable(value);
                    break;
                case Type_WhiteBoard:
                    whiteboard.SetButtonEnable(value);
                    break;
                case Type_Matts:
                    bg_mattsBoard.SetButtonEnable(value);
                    break;
                case Type_Abc:
                    bg_abcBoard.SetButtonEnable(value);
                    break;
                case Type_123:
                    bg_123Board.SetButtonEnable(value);
                    break;
                case Type_Stave:
                    bg_staveBoard.SetButtonEnable(value);
                    break;
                default:
                    break;
            }
        }


        private double GetControlPositon(object obj)
        {
            // The cast requires a ToggleButton. PointToScreen returns device pixels.
            System.Windows.Point btnPos = ((System.Windows.Controls.Primitives.ToggleButton)obj).PointToScreen(new System.Windows.Point(0, 0));               //当前背景按钮的位置(相对于屏幕)
            // PrimaryScreenWidth and PrimaryScreenHeight are in device-independent units.
            // Comparing them decides whether the screen is landscape.
            double screenwidth = System.Windows.SystemParameters.PrimaryScreenWidth;                        //横竖屏切换时的屏幕比较
            double screenheight = System.Windows.SystemParameters.PrimaryScreenHeight;
            // TransformToDevice.M11 is the horizontal DPI scale. Dividing a pixel position by it
            // converts it to the units the bar is laid out in. This needs the control to be
            // connected to a presentation source, which holds when the call comes from a button
            // click.
            System.Windows.Media.Matrix matrix = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            if (screenwidth > screenheight)         //屏幕为横屏的情况
            {
                // Landscape case: at 150% scaling (M11 = 1.5), a button at screen X 600 gives 400.
                return btnPos.X / matrix.M11;
            }
            else
            {
                // Portrait case: the button's screen Y is mirrored against the screen width. With
                // width 1080, Y 300 and M11 1, the result is 780.
                return screenwidth - btnPos.Y / matrix.M11;
            }
        }
        #region 背景板

        /// <summary>
        /// Acts as a toggle. The first call builds the bar with the current type, x position and
        /// width, subscribes its three events once and attaches it. A later call attaches a
        /// detached bar, or detaches an attached bar and drops it. The next open therefore builds a
        /// fresh bar with a fresh subscription.
        /// </summary>
        private void ShowBGToolsSelectBar(double posx = 0, double width = 175)
        {
            if (bgToolBar == null)
            {
                bgToolBar = new BgBoardSelect(nCurBoardType, posx, width);
                bgToolBar.SelectCompleted += OnSelectCompletedEventHandler;
                bgToolBar.ToolBarClose += OnToolBarCloseEventHandler;
                bgToolBar.CloseBlackBoard += OnCloseBlackBoardHandler;
                idBGToolBarGrid.Children.Add(bgToolBar);
            }
            else
            {
                if(!idBGToolBarGrid.Children.Contains(bgToolBar))
                {
                    idBGToolBarGrid.Children.Add(bgToolBar);
                }
                else
                {
                    idBGToolBarGrid.Children.Remove(bgToolBar);
                    bgToolBar = null;
                }
            }
        }

        private void OnCloseBlackBoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<ToolPenInfo> e)
        {
            // The bar's own close-board request returns the control to the no-board state.
            ChangeBlackboard(-1);
        }


        private void OnSelectCompletedEventHandler(object sender, Modules.Classes.CustomRoutedEventArgs<int> e)
        {
            // Only codes 3–6 switch boards. ChangeBlackboard already removes the bar, so the call
            // below matters only for other values, which just close the bar.
            switch ((int)e.param)
            {
                case Type_Matts:
                    ChangeBlackboard(Type_Matts);
                    break;
                case Type_Abc:
                    ChangeBlackboard(Type_Abc);
                    break;
                case Type_123:
                    ChangeBlackboard(Type_123);
                    break;
                case Type_Stave:
                    ChangeBlackboard(Type_Stave);
                    break;
            }
            RemoveBGToolsSelectBar();
        }

        private void OnToolBarCloseEventHandler(object sender, Modules.Classes.CustomRoutedEventArgs<ToolPenInfo> e)
        {
            RemoveBGToolsSelectBar();
        }

        /// <summary>
        /// Does nothing when the bar is null, so ChangeBlackboard can call this on every switch.
        /// </summary>
        private void RemoveBGToolsSelectBar()
        {
            if (bgToolBar != null)
            {
                if (idBGToolBarGrid.Children.Contains(bgToolBar))
                {
                    idBGToolBarGrid.Children.Remove(bgToolBar);
                }
                bgToolBar = null;
            }
        }
        #endregion

        #region 黑板
        private void ShowBlackboard(int blackboardtype)
        {
            // All seven Show methods follow this pattern. The board is created once with its type
            // code, and CloseBoard is subscribed inside the null check so the handler is never
            // added twice.
            if (blackboard == null)
            {
                blackboard = new Blackboard(blackboardtype);
                blackboard.CloseBoard += OnCloseBoardHandler;
            }
            // The Contains check keeps a repeated show of the same type from adding the board a
            // second time.
            if (!idBoard.Children.Contains(blackboard))
            {
                idBoard.Children.Add(blackboard);
            }
        }

        private void OnCloseBoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            // A board's own close request goes through ChangeBlackboard, so the matching toggle
            // button is unchecked as well.
            ChangeBlackboard(-1);
        }

        private void RemoveBlackboard()
        {
            // Only detaches the board. The instance and its CloseBoard subscription stay, ready
            // for the next show.
            if (blackboard != null && idBoard.Children.Contains(blackboard))
            {
                idBoard.Children.Remove(blackboard);
            }

        }

        #endregion

        
        #region 玻璃板
        private void ShowGlassboard(int glassboardtype)
        {
            // Same lazy create-and-attach pattern as ShowBlackboard, used for the glass board.
            if (glassboard == null)
            {
                glassboard = new Blackboard(glassboardtype);
                glassboard.CloseBoard += OnCloseglassboardHandler;
            }
            if (!idBoard.Children.Contains(glassboard))
            {
                idBoard.Children.Add(glassboard);
            }
        }

        private void OnCloseglassboardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            // Glass board close request, handled like OnCloseBoardHandler.
            ChangeBlackboard(-1);
        }

        private void RemoveGlassboard()
        {
            if (glassboard != null && idBoard.Children.Contains(glassboard))
            {
                idBoard.Children.Remove(glassboard);
            }

        }

        #endregion
        #region 白板

        private void ShowWhiteboard(int whiteboardtype)
        {
            // Same create-once, attach-if-missing pattern, used for the white board.
            if (whiteboard == null)
            {
                whiteboard = new Blackboard(whiteboardtype);
                whiteboard.CloseBoard += OnCloseWhiteboardHandler;
            }
            if (!idBoard.Children.Contains(whiteboard))
            {
                idBoard.Children.Add(whiteboard);
            }
        }

        private void OnCloseWhiteboardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            ChangeBlackboard(-1);
        }


        private void RemoveWhiteboard()
        {
            if (whiteboard != null && idBoard.Children.Contains(whiteboard))
            {
                idBoard.Children.Remove(whiteboard);
            }

        }

        #endregion

        #region 背景板
        #region Matts
        private void Showbg_mattsBoard(int bg_mattsBoardtype)
        {
            // Background board for type code 3, created and attached like the other boards.
            if (bg_mattsBoard == null)
            {
                bg_mattsBoard = new Blackboard(bg_mattsBoardtype);
                bg_mattsBoard.CloseBoard += Onclosebg_mattsBoardHandler;
            }
            if (!idBoard.Children.Contains(bg_mattsBoard))
            {
                idBoard.Children.Add(bg_mattsBoard);
            }
        }

        private void Onclosebg_mattsBoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            ChangeBlackboard(-1);
        }

        private void Removebg_mattsBoard()
        {
            if (bg_mattsBoard != null && idBoard.Children.Contains(bg_mattsBoard))
            {
                idBoard.Children.Remove(bg_mattsBoard);
            }

        }

        #endregion

        #region Abc
        private void Showbg_abcBoard(int bg_abcBoardtype)
        {
            // Background board for type code 4.
            if (bg_abcBoard == null)
            {
                bg_abcBoard = new Blackboard(bg_abcBoardtype);
                bg_abcBoard.CloseBoard += Onclosebg_abcBoardHandler;
            }
            if (!idBoard.Children.Contains(bg_abcBoard))
            {
                idBoard.Children.Add(bg_abcBoard);
            }
        }

        private void Onclosebg_abcBoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            ChangeBlackboard(-1);
        }

        private void Removebg_abcBoard()
        {
            if (bg_abcBoard != null && idBoard.Children.Contains(bg_abcBoard))
            {
                idBoard.Children.Remove(bg_abcBoard);
            }

        }

        #endregion

        #region 123
        private void Showbg_123Board(int bg_123Boardtype)
        {
            // Background board for type code 5.
            if (bg_123Board == null)
            {
                bg_123Board = new Blackboard(bg_123Boardtype);
                bg_123Board.CloseBoard += Onclosebg_123BoardHandler;
            }
            if (!idBoard.Children.Contains(bg_123Board))
            {
                idBoard.Children.Add(bg_123Board);
            }
        }

        private void Onclosebg_123BoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            ChangeBlackboard(-1);
        }

        private void Removebg_123Board()
        {
            if (bg_123Board != null && idBoard.Children.Contains(bg_123Board))
            {
                idBoard.Children.Remove(bg_123Board);
            }

        }

        #endregion

        #region 五线谱
        private void Showbg_staveBoard(int bg_staveBoardtype)
        {
            // Background board for type code 6.
            if (bg_staveBoard == null)
            {
                bg_staveBoard = new Blackboard(bg_staveBoardtype);
                bg_staveBoard.CloseBoard += Onclosebg_staveBoardHandler;
            }
            if (!idBoard.Children.Contains(bg_staveBoard))
            {
                idBoard.Children.Add(bg_staveBoard);
            }
        }

        private void Onclosebg_staveBoardHandler(object sender, Modules.Classes.CustomRoutedEventArgs<bool> e)
        {
            ChangeBlackboard(-1);
        }

        private void Removebg_staveBoard()
        {
            if (bg_staveBoard != null && idBoard.Children.Contains(bg_staveBoard))
            {
                idBoard.Children.Remove(bg_staveBoard);
            }

        }
        #endregion
        #endregion
        #region 板书控制
        public void Showboard(int boardType)
        {
            // A code outside 0–6 removes the current board and is still stored as current,
            // although no board is then shown.
            ChangeBlackboard(boardType);
        }

        public void Removeboard(int boardType)
        {
            // The argument is ignored; whichever board is current gets closed.
            ChangeBlackboard(-1);
        }

        public void CloseCoverBoard()
        {
            // Leaves the glass board open and closes any other board. With no board current, it
            // still removes the selection bar.
            if (nCurBoardType != Type_GlassBoard)
            {
                ChangeBlackboard(-1);
            }
        }

        /// <summary>
        /// 切换板书种类
        /// </summary>
        /// <param name="blackboardtype"></param>
        private void ChangeBlackboard(int blackboardtype)
        {
            // Runs on every call, even when the requested type equals the current one.
            RemoveBGToolsSelectBar();

            // Example: going from 0 to 2 unchecks btnBlackBoard, detaches the blackboard, stores 2
            // and attaches the whiteboard. When the type is unchanged, removal and the toggle
            // update are skipped; the board is re-attached only if missing, and the enable state
            // is applied again.
            if (blackboardtype != nCurBoardType)
            {
                // Setting IsChecked raises the buttons' Checked and Unchecked events. If those
                // reach the handlers below, they re-enter ChangeBlackboard(-1), which detaches the
                // old board and sets nCurBoardType to -1 first. The switch below reads the field
                // again, so in that case it finds -1 and removes nothing twice.
                ChangeToggleBtnState(nCurBoardType, blackboardtype);                //切换togglebutton按钮
                switch (nCurBoardType)
                {
                    case Type_BlackBoard:
                        RemoveBlackboard();
                        break;
                    case Type_GlassBoard:
                        RemoveGlassboard();             //移除当前板
                        break;
                    case Type_WhiteBoard:
                        RemoveWhiteboard();
                        break;
                    case Type_Matts:
                        Removebg_mattsBoard();
                        break;
                    case Type_Abc:
                        Removebg_abcBoard();
                        break;
                    case Type_123:
                        Removebg_123Board();
                        break;
                    case Type_Stave:
                        Removebg_staveBoard();
                        break;
                    default:
                        break;
                }
            }
            // Stored before the show step, so any re-entrant call and the show switch both see the
            // new type.
            nCurBoardType = blackboardtype;             //设置当前板的种类             
            if (blackboardtype == -1)
            {
                // Returning early for -1 skips the show step and the enable update, since there is
                // no board to apply them to.
                return;
            }
            switch (nCurBoardType)                      //切换到想要去的板
            {
                case Type_BlackBoard:
                    ShowBlackboard(nCurBoardType);
                    break;
                case Type_GlassBoard:
                    ShowGlassboard(nCurBoardType);
                    break;
                case Type_WhiteBoard:
                    ShowWhiteboard(nCurBoardType);
                    break;
                case Type_Matts:
                    Showbg_mattsBoard(nCurBoardType);
                    break;
                case Type_Abc:
                    Showbg_abcBoard(nCurBoardType);
                    break;
                case Type_123:
                    Showbg_123Board(nCurBoardType);
                    break;
                case Type_Stave:
                    Showbg_staveBoard(nCurBoardType);
                    break;
                default:
                    break;
            }
            // Gives the board just shown the enable state stored by SetEmarkerToolBar.
            SetToolBarBtnEnable(EnableToolsBtn);
        }

        /// <summary>
        /// 切换时active togglebtnsate的state
        /// </summary>
        /// <param name="blackboardtype">切换前的板子种类</param>
        /// <param name="newtype">切换到的板子种类</param>
        private void ChangeToggleBtnState(int blackboardtype, int newtype)
        {
            // Coming from no board, only btnBackgroundBoard is set. It is checked for codes 3–6
            // and unchecked otherwise, while buttons 0–2 are left as they are.
            if (blackboardtype == -1)   //从没有板子切换到板子的情况
            {
                if (newtype == Type_Matts || newtype == Type_Abc || newtype == Type_123 || newtype == Type_Stave)
                {
                    btnBackgroundBoard.IsChecked = true;
                }
                else
                {
                    btnBackgroundBoard.IsChecked = false;
                }
                return;
            }
            // Unchecks the previous board's button. Moving between two background types, such as 3
            // to 5, keeps btnBackgroundBoard checked.
            switch (blackboardtype)
            {
                case Type_BlackBoard:
                    btnBlackBoard.IsChecked = false;
                    break;
                case Type_GlassBoard:
                    btnGlassBoard.IsChecked = false;
                    break;
                case Type_WhiteBoard:
                    btnWhiteBoard.IsChecked = false;
                    break;
                case Type_Matts:
                case Type_Abc:
                case Type_123:
                case Type_Stave:
                    if (newtype != Type_Matts && newtype != Type_Abc && newtype != Type_123 && newtype != Type_Stave)
                    {
                        btnBackgroundBoard.IsChecked = false;
                    }
                    break;
            }
            // Checks the background button for a background target. Buttons 0–2 are never checked
            // here, only unchecked.
            if (newtype == Type_Matts || newtype == Type_Abc || newtype == Type_123 || newtype == Type_Stave)
            {
                btnBackgroundBoard.IsChecked = true;
            }
        }
        #endregion
        #region 板书交互

        private void btnBlackBoard_isChecked(object sender, EventArgs e)
        {
            // Checking one board button switches to that board. Unchecking it, below, closes
            // whatever board is current.
            ChangeBlackboard(Type_BlackBoard);
        }

        private void btnBlackBoard_unChecked(object sender, EventArgs e)
        {
            ChangeBlackboard(-1);
        }

        private void btnGlassBoard_isChecked(object sender, EventArgs e)
        {
            ChangeBlackboard(Type_GlassBoard);
        }

        private void btnGlassBoard_unChecked(object sender, EventArgs e)
        {
            ChangeBlackboard(-1);
        }

        private void btnWhiteBoard_isChecked(object sender, EventArgs e)
        {
            ChangeBlackboard(Type_WhiteBoard);
        }

        private void btnWhiteBoard_unChecked(object sender, EventArgs e)
        {
            ChangeBlackboard(-1);
        }

        private void btnBackgroundBoard_Click(object sender, RoutedEventArgs e)
        {
            // Positions the selection bar under the button at its width. A second click while the
            // bar is open closes it.
            ShowBGToolsSelectBar(GetControlPositon(btnBackgroundBoard), btnBackgroundBoard.ActualWidth);
        }

        private void UpdateScreenOrientation(bool isH, double width, double height)
        {
            // Reaches every board created so far, attached or not, so a detached board already has
            // the new orientation and size when it is shown again.
            if (blackboard != null)
            {
                blackboard.UpdateScreenOrientation(isH, width, height);
            }
            if (glassboard != null)
            {
                glassboard.UpdateScreenOrientation(isH, width, height);
            }
            if (whiteboard != null)
            {
                whiteboard.UpdateScreenOrientation(isH, width, height);
            }
            if (bg_mattsBoard != null)
            {
                bg_mattsBoard.UpdateScreenOrientation(isH, width, height);
            }
            if (bg_abcBoard != null)
            {
                bg_abcBoard.UpdateScreenOrientation(isH, width, height);
            }
            if (bg_123Board != null)
            {
                bg_123Board.UpdateScreenOrientation(isH, width, height);
            }
            if (bg_staveBoard != null)
            {
                bg_staveBoard.UpdateScreenOrientation(isH, width, height);
            }
        }
        #endregion

        #region 录制交互
        /// <summary>
        /// 初始化录制
        /// </summary>
        /// <returns></returns>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs when the control loads. The API's result is not checked here.
            RecInvokeAPI.InitializeRec();
        }
        /// <summary>
        /// 卸载录制
        /// </summary>
        /// <returns></returns>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unlike the public UnInitializeRec, this does not stop a recording still in progress
            // first.
            RecInvokeAPI.UnInitializeRec();
        }

        /// <summary>
        /// 初始化录制
        /// </summary>
        /// <returns></returns>
        public bool InitializeRec()
        {
            return RecInvokeAPI.InitializeRec();
        }

        /// <summary>
        /// 卸载录制
        /// </summary>
        /// <returns></returns>
        public bool UnInitializeRec()
        {
            // A running recording is stopped first through StopScreenRec, which also deletes its
            // temporary file.
            if (RecStatus.Rec_Doing == RecInvokeAPI.GetRecStatus())
            {
                StopScreenRec();
            }
            return RecInvokeAPI.UnInitializeRec();
        }

        /// <summary>
        /// 获取录制的状态
        /// </summary>
        /// <returns></returns>
        public int GetRecStatus()
        {
            // Exposes the RecStatus value as its integer form.
            return (int)RecInvokeAPI.GetRecStatus();
        }

        private void InitializeRecTimer()
        {
            if (recTimer == null)
            {
                recTimer = new System.Windows.Threading.DispatcherTimer();
                // One tick per second, which drives the elapsed-time text.
                recTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                recTimer.Tick += recTimer_Tick;
            }
        }

        private void recTimer_Tick(object sender, EventArgs e)
        {
            // DispatcherTimer ticks on the UI thread, so the text can be set directly.
            secCount++;
            txt_RecStatus.Text = GetFormatTimeString(secCount);
        }

        private string GetFormatTimeString(int second)
        {
            string strTimeString = "";
            // Minutes and seconds are each padded to two digits, and minutes do not wrap at 60.
            // For example, 125 gives 02'05" and 3725 gives 62'05".
            strTimeString += string.Format("{0:D2}", second/60) + "'" + string.Format("{0:D2}", second % 60) + "\"";

            return strTimeString;
        }

        private void StartRecTimer()
        {
            // Creates the timer if needed. Counting resumes from the current secCount, so after a
            // pause it carries on from where it stopped.
            InitializeRecTimer();
            recTimer.Start();
            StartRecIconAnimation();
        }

        private void StopRecTimer()
        {
            // Expects StartRecTimer to have run at least once, because recTimer is created there.
            recTimer.Stop();
            StopRecIconAnimation();
        }

        private void ClearRecTimer()
        {
            this.StopRecTimer();
            // The displayed text is reset separately by the stop methods.
            secCount = 0;
        }

        private void StartRecIconAnimation()
        {
            // The start and stop methods look up the same sb_RecIcon resource, so the icon
            // animation runs only while the timer runs.
            System.Windows.Media.Animation.Storyboard story = this.FindResource("sb_RecIcon") as System.Windows.Media.Animation.Storyboard;
            story.Begin();
        }
        private void StopRecIconAnimation()
        {
            System.Windows.Media.Animation.Storyboard story = this.FindResource("sb_RecIcon") as System.Windows.Media.Animation.Storyboard;
            story.Stop();
        }

        private void btn_StartRec_Click(object sender, RoutedEventArgs e)
        {
            StartScreenRec();       
            
        }
        private void StartScreenRec()
        {
            // GetTempPath ends with a separator, so plain concatenation yields a valid path.
            // GetRandomFileName already has a name.ext form, so the file ends in .ext.mp4.
            tempFilePath = System.IO.Path.GetTempPath() + System.IO.Path.GetRandomFileName() + ".mp4";
            // The buttons, status grid and timer change only when the API reports that recording
            // started.
            if (RecInvokeAPI.StartScreenRec(tempFilePath))
            {
                btn_StartRec.Visibility = Visibility.Hidden;
                btn_PauseRec.Visibility = Visibility.Visible;
                btn_StopRec.IsEnabled = true;
                grid_RecStatus.Visibility = Visibility.Visible;
                this.StartRecTimer();
            }
        }

        private void btn_StopRec_Click(object sender, RoutedEventArgs e)
        {
            StopScreenRecoding();

        }

        private void StopScreenRecoding()
        {
            // On success the UI is reset and OnRecCompleted receives the temporary path. The file
            // is kept for the handler, unlike in StopScreenRec.
            if (RecInvokeAPI.StopScreenRec())
            {
                ClearRecTimer();
                btn_StopRec.IsEnabled = false;

                btn_StartRec.Visibility = Visibility.Visible;
                btn_PauseRec.Visibility = Visibility.Hidden;
                btn_ResumeRec.Visibility = Visibility.Hidden;
                grid_RecStatus.Visibility = Visibility.Hidden;
                txt_RecStatus.Text = "00'00\"";
                this.OnRecCompletedHandler(tempFilePath);
            }
        }

        private string GetDateString()
        {
            string strDateTime = "";
            // Builds a default file name of the form yyyy-MM-dd[HHmmss], with a 24-hour clock and
            // zero-padded parts.
            strDateTime += System.DateTime.Now.Year.ToString().PadLeft(4, '0');
            strDateTime += "-";
            strDateTime += System.DateTime.Now.Month.ToString().PadLeft(2, '0');
            strDateTime += "-";
            strDateTime += System.DateTime.Now.Day.ToString().PadLeft(2, '0');
            strDateTime += "[";
            strDateTime += System.DateTime.Now.Hour.ToString().PadLeft(2, '0');
            strDateTime += System.DateTime.Now.Minute.ToString().PadLeft(2, '0');
            strDateTime += System.DateTime.Now.Second.ToString().PadLeft(2, '0');
            strDateTime += "]";
            return strDateTime;
        }

        private void SaveRecFile()
        {
            // Repeats through recursion until the user saves or confirms discarding. Yes deletes
            // the temporary file and ignores any delete error, while No reopens the save dialog.
            if (!DoSaveOpation())
            {
                MessageBoxResult MesRes = System.Windows.MessageBox.Show(IxvoZo.Properties.Resources.strRecCanelSaveQ, "", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (MesRes == MessageBoxResult.Yes)
                {
                    if (System.IO.File.Exists(tempFilePath))
                    {
                        try
                        {
                            System.IO.File.Delete(tempFilePath);
                        }
                        catch
                        { }
                    }
                }
                else
                {
                    SaveRecFile();
                }
            }
        }

        private bool DoSaveOpation()
        {
            // Returns true whenever the dialog is confirmed, even if the move fails, in which case
            // a message is shown. It returns false only on cancel.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = GetDateString();     // 默认文件名 
            dlg.Filter = "mp4 files(*.mp4)|*.mp4";
            // RestoreDirectory makes the dialog restore the previous current directory after
            // closing.
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == true)
            {
                if (!CopyTemp2FilePath(dlg.FileName))
                {
                    MessageBox.Show(IxvoZo.Properties.Resources.strRecSaveFailed);
                }
                return true;
            }
            return false;
        }

        private bool CopyTemp2FilePath(string filePath)
        {
            try
            {
                // Gives false for an empty path, a missing temporary file, or any exception from
                // Move, such as an existing destination file.
                if ("" == tempFilePath || !System.IO.File.Exists(tempFilePath))
                {
                    return false;
                }
                // Moves rather than copies, so after success the temporary file no longer exists
                // at tempFilePath.
                System.IO.File.Move(tempFilePath, filePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void btn_PauseRec_Click(object sender, RoutedEventArgs e)
        {
            PauseScreenRec();           
        }
        private void btn_ResumeRec_Click(object sender, RoutedEventArgs e)
        {
            ResumeScreenRec();            
        }

        /// <summary>
        /// 暂停录制
        /// </summary>
        /// <returns></returns>
        public bool PauseScreenRec()
        {
            // The buttons and timer switch before the API call and regardless of what it returns.
            btn_ResumeRec.Visibility = Visibility.Visible;
            btn_PauseRec.Visibility = Visibility.Hidden;
            this.StopRecTimer();
            return RecInvokeAPI.PauseScreenRec();
        }

        /// <summary>
        /// 恢复录制
        /// </summary>
        /// <returns></returns>
        public bool ResumeScreenRec()
        {
            // The timer restarts before the API call, and the buttons switch whatever the API
            // returns.
            this.StartRecTimer();
            btn_ResumeRec.Visibility = Visibility.Hidden;
            btn_PauseRec.Visibility = Visibility.Visible;
            return RecInvokeAPI.ResumeScreenRec();
        }

        /// <summary>
        /// 停止录制
        /// </summary>
        /// <returns></returns>
        public bool StopScreenRec()
        {
            // With nothing being recorded, this returns true at once and changes nothing.
            if (RecInvokeAPI.GetRecStatus() == RecStatus.Rec_NoRecord)
            {
                return true;
            }
            // Stopping here discards the recording. The temporary file is deleted, delete errors
            // are swallowed and OnRecCompleted is not raised. The method returns true even when
            // the API stop fails.
            if (RecInvokeAPI.StopScreenRec())
            {
                ClearRecTimer();
                btn_StopRec.IsEnabled = false;
                try
                {
                    if (System.IO.File.Exists(tempFilePath))
                    {
                        System.IO.File.Delete(tempFilePath);
                    }
                }
                catch { }
                btn_StartRec.Visibility = Visibility.Visible;
                btn_PauseRec.Visibility = Visibility.Hidden;
                btn_ResumeRec.Visibility = Visibility.Hidden;
                grid_RecStatus.Visibility = Visibility.Hidden;
                txt_RecStatus.Text = "00'00\"";
            }
            return true;
        }
        #endregion

        #region Handlers
        /// <summary>
        /// 最小化：隐藏板书和工具栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaxandMin_Checked(object sender, RoutedEventArgs e)
        {
            // Hides the board area, both toolbars and the recording controls. Hidden keeps their
            // layout space.
            idBoard.Visibility = Visibility.Hidden;//板书
            idBGToolBarGrid.Visibility = Visibility.Hidden;//背景板
            gridToolBar.Visibility = Visibility.Hidden;//电子板书按钮显示
            idTopLayout.Visibility = Visibility.Hidden;//录制按钮显示
        }
        /// <summary>
        /// 还原：显示板书和工具栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaxandMin_Unchecked(object sender, RoutedEventArgs e)
        {
            // Makes all four areas visible again, including the two grids that
            // SetEmarkerToolBar(false) may have hidden.
            idBoard.Visibility = Visibility.Visible;//板书
            idBGToolBarGrid.Visibility = Visibility.Visible;//背景板
            gridToolBar.Visibility = Visibility.Visible;//电子板书按钮显示
            idTopLayout.Visibility = Visibility.Visible;//录制按钮显示
        }

        #endregion

        #endregion

    }
}

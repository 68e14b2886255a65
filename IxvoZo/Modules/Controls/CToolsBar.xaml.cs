/*
 * Runs a drawing toolbar that tracks the active tool (pen, eraser, spotlight, cover board) and the
 * one-shot actions (undo, redo, clear all), and reports each choice to its host through the
 * bubbling ToolParamsChanged routed event, which carries the shared _currentParam. A button click
 * sets _currentParam.selectTool. The pen and eraser handlers, or ActionClickHandler for the other
 * buttons, then close any open settings pop-up, move the checked state from the old tool's button
 * to the new one in ChangeToolsState, and raise the event, which also swaps the header icon. Pen
 * and eraser settings live in two ToolPenInfo objects that outlive the PenSelect and EraserSelect
 * pop-ups; the pop-ups are built on demand in grid_popWin and dropped when closed. A pop-up's
 * vertical position is scaled by the matrix given to SetScreenMatrix. A header button slides the
 * bar off screen and back with a storyboard, and clicks made while a slide is running are ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using IxvoZo.Modules.Classes;
using IxvoZo.Properties;


namespace IxvoZo.Modules.Controls
{
    /// <summary>
    /// CToolsBar.xaml 的交互逻辑
    /// </summary>
    public partial class CToolsBar : UserControl
    {
        /// <summary>
        /// Bubbles, so any ancestor element of the toolbar can handle the tool change;
        /// OnToolParamsChanged builds the arguments.
        /// </summary>
        public static readonly RoutedEvent ToolParamsChangedEvent =
            EventManager.RegisterRoutedEvent("ToolParamsChanged", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<ToolPenInfo>), typeof(CToolsBar));

        /// <summary>
        /// 当前工具状态
        /// </summary>
        private ToolBarState currentTool;

        /// <summary>
        /// 画笔工具
        /// </summary>
        private PenSelect _penTool;
        /// <summary>
        /// 橡皮工具
        /// </summary>
        private EraserSelect _eraserTool;

        /// <summary>
        /// 工具参数
        /// </summary>
        private ToolParams _currentParam;
        /// <summary>
        /// 画笔信息
        /// </summary>
        private ToolPenInfo penParamInfo;
        /// <summary>
        /// 橡皮信息
        /// </summary>
        private ToolPenInfo eraserParamInfo;

        /// <summary>
        /// 宽高比
        /// </summary>
        private Matrix matrix;

        #region SetScreenMatrix
        /// <summary>
        /// 方向更改处理
        /// </summary>
        /// <param name="isH"></param>
        public void UpdateScreenOrientation(bool isH = true)
        {    
            //强制触发
            removeCurrentObject();
            // Closes any open pop-up and sends the current tool again even though it has not
            // changed, so the host can redraw for the new orientation; isH is not read. After undo,
            // redo or clear-all selectTool still holds that one-shot action, so it is set back to
            // the current tool first and the action is not repeated.
            _currentParam.selectTool = currentTool;
            OnToolParamsChanged(_currentParam);
        }
        /// <summary>
        /// 设置屏幕宽高比
        /// </summary>
        /// <param name="vmatrix"></param>
        public void SetScreenMatrix(Matrix vmatrix)
        {
            // Only M11 is read, in getControlPosY, where it divides the button's screen position
            // to get the pop-up offset.
            matrix = vmatrix;
        }
        #endregion

        /// <summary>
        /// Both pop-ups start unset and are built on first use. The two ToolPenInfo objects last as
        /// long as the control, so pen and eraser settings survive each pop-up being discarded.
        /// </summary>
        public CToolsBar()
        {
            this.InitializeComponent();
            _penTool = null;
            _eraserTool = null;
            penParamInfo = new ToolPenInfo();
            eraserParamInfo = new ToolPenInfo();
            // The bar starts on the pen, with the pen settings in its parameters, its button
            // checked and the pen icon shown on the visibility button.
            currentTool = ToolBarState.PEN;
            _currentParam.penInfo = penParamInfo;
            ChangeMainToolIcon(currentTool);
            idBtnPen.IsChecked = true;
        }

        /// <summary>
        /// 设置画笔默认颜色信息
        /// </summary>
        /// <param name="index"></param>
        public void SetPenDefaultColor(int index)
        {
            // Changes the pen settings object itself, so a PenSelect built later receives it. No
            // event is raised here, so the host sees the new color only with the next
            // ToolParamsChanged.
            penParamInfo.penColorIndex = index;
            _currentParam.penInfo = penParamInfo;
        }

        /// <summary>
        /// 重置水印状态
        /// </summary>
        public void reSetToolBarDefault()
        {
            // Unlike SetToolBarPenSelect, this always resets to the pen and notifies the host,
            // even when the pen is already active.
            _currentParam.selectTool = ToolBarState.PEN;
            _currentParam.penInfo = penParamInfo;
            removeCurrentObject();
            ChangeToolsState(ToolBarState.PEN);
            OnToolParamsChanged(_currentParam);
        }

        public void SetToolBarPenSelect()
        {
            // Any other value in selectTool, such as spotlight, cover board or a leftover undo, is
            // replaced with the pen. With the pen or eraser already chosen, nothing changes and no
            // event is raised.
            if (_currentParam.selectTool != ToolBarState.ERASER &&
                _currentParam.selectTool != ToolBarState.PEN)
            {
                _currentParam.selectTool = ToolBarState.PEN;
                _currentParam.penInfo = penParamInfo;
                removeCurrentObject();
                ChangeToolsState(ToolBarState.PEN);
                OnToolParamsChanged(_currentParam);
            }
        }

        #region pen
        private void ShowPenSelect(double posy)
        {
            // Built lazily around the shared pen settings, and the completion handler is attached
            // once per instance.
            if (_penTool == null)
            {
                _penTool = new PenSelect(penParamInfo);
                _penTool.SelectCompleted += new CustomEvent.CustomRoutedEventHandler<ToolPenInfo>(_penTool_SelectCompleted);
            }
            // Works as a toggle: one call shows the pop-up and the next removes it and drops the
            // instance, so a fresh one is built next time. For example, a posy of 400 gives a top
            // margin of 295.
            if (!grid_popWin.Children.Contains(_penTool))
            {
                _penTool.SetTopMargin(posy - 105);
                this.grid_popWin.Children.Add(_penTool);
            }
            else
            {
                this.grid_popWin.Children.Remove(_penTool);
                _penTool = null;
            }
        }

        /// <summary>
        /// 笔工具参数改变
        /// </summary>
        private void _penTool_SelectCompleted(object sender, CustomRoutedEventArgs<ToolPenInfo> e)
        {
            // Unlike the eraser handler, this does not take penInfo from the event, so
            // _currentParam keeps the pen info it already held. The pop-up closes only after the
            // host has been notified.
            _currentParam.selectTool = ToolBarState.PEN;
            OnToolParamsChanged(_currentParam);
            removeCurrentObject();
        }
        #endregion
        #region eraser

        private void ShowEraserSelect(double posy)
        {
            // Same lazy build and show/hide toggle as the pen pop-up, with a 115 offset instead of
            // 105.
            if (_eraserTool == null)
            {
                _eraserTool = new EraserSelect(eraserParamInfo);
                _eraserTool.SelectCompleted += new CustomEvent.CustomRoutedEventHandler<ToolPenInfo>(_eraserTool_SelectCompleted);
            }
            if (!grid_popWin.Children.Contains(_eraserTool))
            {
                _eraserTool.SetTopMargin(posy - 115);
                this.grid_popWin.Children.Add(_eraserTool);
            }
            else
            {
                this.grid_popWin.Children.Remove(_eraserTool);
                _eraserTool = null;
            }
        }

        private void _eraserTool_SelectCompleted(object sender, CustomRoutedEventArgs<ToolPenInfo> e)
        {
            _currentParam.selectTool = ToolBarState.ERASER;
            // The eraser takes the settings that the pop-up returns in the event arguments.
            _currentParam.penInfo = (ToolPenInfo)e.param;
            OnToolParamsChanged(_currentParam);
            removeCurrentObject();
        }
        #endregion

        /// <summary>
        /// 移除关联画笔工具
        /// </summary>
        public void removePopWin()
        {
            removeCurrentObject();
        }

        /// <summary>
        /// 移除工具
        /// </summary>
        private void removeCurrentObject()
        {
            // Closes both pop-ups and forgets them. Each is checked for null, so a call with
            // nothing open does nothing.
            if (_penTool != null)
            {
                if (this.grid_popWin.Children.Contains(_penTool))
                {
                    this.grid_popWin.Children.Remove(_penTool);
                }
                _penTool = null;
            }
            if (_eraserTool != null)
            {
                if (this.grid_popWin.Children.Contains(_eraserTool))
                {
                    this.grid_popWin.Children.Remove(_eraserTool);
                }
                _eraserTool = null;
            }
        }

        /// <summary>
        /// 工具状态切换
        /// </summary>
        /// <param name="newTool"></param>
        private void ChangeToolsState(ToolBarState newTool)
        {
            // Undo, redo and clear all are one-shot actions. Their button is only unchecked again
            // and currentTool is left alone, so the previous tool's button stays checked.
            if (ToolBarState.UNDO == newTool)
            {
                idBtnUndo.IsChecked = false;
                return;
            }
            if (ToolBarState.REDO == newTool)
            {
                idBtnRedo.IsChecked = false;
                return;
            }
            if (ToolBarState.CLEARALL == newTool)
            {
                idBtnClearAll.IsChecked = false;
                return;
            }

            //反选置白
            switch (currentTool)
            {
                // For example, leaving the eraser for the pen unchecks idBtnClean here and checks
                // idBtnPen below. Switching the pen to itself unchecks and then rechecks idBtnPen,
                // so it ends up checked.
                case ToolBarState.PEN: idBtnPen.IsChecked = false;
                    break;
                case ToolBarState.ERASER:
                    idBtnClean.IsChecked = false;
                    break;
                case ToolBarState.SPOTLIGHT:
                    idBtnSpotLight.IsChecked = false;
                    break;
                case ToolBarState.COVERBOARD:
                    idBtnBaffle.IsChecked = false;
                    break;
                default:
                    break;
            }

            //选中变色
            currentTool = newTool;
            switch (currentTool)
            {
                case ToolBarState.PEN:
                    idBtnPen.IsChecked = true;
                    break;
                case ToolBarState.ERASER:
                    idBtnClean.IsChecked = true;
                    break;
                case ToolBarState.SPOTLIGHT:                   
                    idBtnSpotLight.IsChecked = true;
                    break;
                case ToolBarState.COVERBOARD:
                    idBtnBaffle.IsChecked = true;
                    break;
                // CLEARALL never reaches this point because of the early return above; it falls
                // through to default.
                case ToolBarState.CLEARALL:
                    
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取控件在屏幕上的位置
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private double getControlPosY(object obj)
        {
            // Takes the button's top-left corner in screen coordinates.
            var pos = ((ToggleButton)obj).PointToScreen(new Point(0, 0));
            var widthS = System.Windows.SystemParameters.PrimaryScreenWidth;
            var heightS = System.Windows.SystemParameters.PrimaryScreenHeight;
            // In landscape, Y 600 with M11 1.5 gives 400. In portrait, the offset runs from the
            // right edge: a width of 1080 with X 300 and M11 1.5 gives 1080 - 200 = 880.
            if (widthS > heightS)
            {
                //横屏坐标
                return pos.Y / matrix.M11;
            }
            //竖屏坐标
            return widthS - pos.X / matrix.M11;
        }

        /// <summary>
        /// 动作处理
        /// </summary>
        private void ActionClickHandler(ToolParams toolParam)
        {
            // Pop-ups close first and the checked state of the buttons is updated; only then is
            // the host notified.
            removeCurrentObject();
            ChangeToolsState(toolParam.selectTool);
            OnToolParamsChanged(toolParam);
        }
        #region Main Toolbar

        private void idBtnUndo_Click_1(object sender, RoutedEventArgs e)
        {
            // The action stays in _currentParam.selectTool after the event until the next tool
            // click overwrites it.
            _currentParam.selectTool = ToolBarState.UNDO;
            ActionClickHandler(_currentParam);
        }

        private void idBtnRedo_Click_1(object sender, RoutedEventArgs e)
        {
            _currentParam.selectTool = ToolBarState.REDO;
            ActionClickHandler(_currentParam);
        }

        private void idBtnPen_Click_1(object sender, RoutedEventArgs e)
        {
            _currentParam.selectTool = ToolBarState.PEN;
            _currentParam.penInfo = penParamInfo;
            // WPF raises Click after the toggle has flipped IsChecked. A false value here means
            // the pen was already checked, so this second click opens or closes its settings
            // pop-up. A click that newly selects the pen sees true and only closes pop-ups.
            if (!this.idBtnPen.IsChecked.GetValueOrDefault() && this.idBtnPen.IsChecked.HasValue)
            {
                ShowPenSelect(getControlPosY(sender));
            }
            else
            {
                removeCurrentObject();
            }
            // Re-checks idBtnPen, which the click may have just unchecked.
            ChangeToolsState(ToolBarState.PEN);
            OnToolParamsChanged(_currentParam);
        }

        private void idBtnClearAll_Click_1(object sender, RoutedEventArgs e)
        {
            _currentParam.selectTool = ToolBarState.CLEARALL;
            // The button is unchecked at once, whatever the answer, because clear all is never a
            // lasting selection.
            idBtnClearAll.IsChecked = false;
            ConfirmClearAll();
        }

        private void ConfirmClearAll()
        {
            var result = MessageBox.Show(IxvoZo.Properties.Resources.strClearAllConfirm, "", MessageBoxButton.YesNo);
            // Only Yes goes on to close pop-ups and notify the host. On No nothing is raised, but
            // selectTool stays CLEARALL.
            if (result == MessageBoxResult.Yes)
            {
                ActionClickHandler(_currentParam);
            }
        }

        private void idBtnClean_Click_1(object sender, RoutedEventArgs e)
        {
            _currentParam.selectTool = ToolBarState.ERASER;
            // Switches penInfo to the eraser's settings before the event. The second-click rule
            // then works as it does for the pen.
            _currentParam.penInfo = eraserParamInfo;
            if (!this.idBtnClean.IsChecked.GetValueOrDefault() && this.idBtnClean.IsChecked.HasValue)
            {
                ShowEraserSelect(getControlPosY(sender));
            }
            else
            {
                removeCurrentObject();
            }
            ChangeToolsState(ToolBarState.ERASER);
            OnToolParamsChanged(_currentParam);
        }

        private void idBtnSpotLight_Click_1(object sender, RoutedEventArgs e)
        {
            _currentParam.selectTool = ToolBarState.SPOTLIGHT;
            ChangeToolsState(ToolBarState.ERASER);
            ActionClickHandler(_currentParam);
        }

        private void idBtnBaffle_Click_1(object sender, RoutedEventArgs e)
        {
            // Cover board has no settings pop-up, and penInfo keeps whatever the last pen or
            // eraser click set.
            _currentParam.selectTool = ToolBarState.COVERBOARD;
            ActionClickHandler(_currentParam);
        }


        /// <summary>
        /// Each of these setters only sets IsEnabled on one button and leaves the tool state
        /// untouched.
        /// </summary>
        public void setRedoEnabled(bool value)
        {
            this.idBtnRedo.IsEnabled = value;
        }

        public void setUndoEnabled(bool value)
        {
            this.idBtnUndo.IsEnabled = value;
        }
        public void setClearAllEnabled(bool value)
        {
            this.idBtnClearAll.IsEnabled = value;
        }
        public void SetCoverEnabled(bool value)
        {
            this.idBtnBaffle.IsEnabled = value;
        }
        public void SetSpotlightEnabled(bool value)
        {
            this.idBtnSpotLight.IsEnabled = value;
        }
        #endregion
        /// <summary>
        /// 工具条隐藏显示控制
        /// </summary>
        bool toolOpen = true;
        private void idBtnToolVisible_Click(object sender, RoutedEventArgs e)
        {
            // The bar slides up by its own height plus 89 to leave the view. For example, an
            // ActualHeight of 500 moves Canvas.Top from 0 to -589 over 800 ms.
            if (toolOpen)
            {
                DoDoubleAnimation(idToolsBar, "(Canvas.Top)", 0, -(idToolsBar.ActualHeight + 89), 800);
            }
            else
            {               
                // Made visible first, because the completed hide left it Hidden, so the slide back
                // can be seen.
                idToolsBar.Visibility = System.Windows.Visibility.Visible;
                DoDoubleAnimation(idToolsBar, "(Canvas.Top)", -(idToolsBar.ActualHeight + 89), 0, 800);
            }
        }

        void DoDoubleAnimation(FrameworkElement element, string propertyName, double from, double to, Int32 duration)
        {
            // A new storyboard is built on every call, with Completed attached before Begin.
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation;
            doubleAnimation = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = new TimeSpan(0, 0, 0, 0, duration),
                AccelerationRatio = .33,
                DecelerationRatio = .33
            };

            Storyboard.SetTarget(doubleAnimation, element);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(propertyName));

            storyboard.Children.Add(doubleAnimation);

            storyboard.Completed += new EventHandler(storyboard_Completed); 
            // While one slide is running the new storyboard is never started, so that click is
            // dropped and toolOpen does not flip.
            if (!isAnimation)
            {
                isAnimation = true;
                storyboard.Begin();
            }
          
        }

        bool isAnimation = false;
        void storyboard_Completed(object sender, EventArgs e)
        {         
            // Flipping toolOpen on completion rather than on click keeps it matching where the bar
            // actually ended. A bar that has just closed is then hidden.
            isAnimation = false;
            toolOpen = !toolOpen;                     
            if (!toolOpen)
            {
                idToolsBar.Visibility = System.Windows.Visibility.Hidden;
            }

        }

        #region 暴漏外部事件接口ToolParamsChanged

        [Description("Toolbar Params Changed")]
        public event CustomEvent.CustomRoutedEventHandler<ToolPenInfo> ToolParamsChanged
        {
            add { AddHandler(CToolsBar.ToolParamsChangedEvent, value); }
            remove { RemoveHandler(CToolsBar.ToolParamsChangedEvent, value); }
        }

        protected virtual void OnToolParamsChanged(ToolParams parameter)
        {
            // The icon is updated before the event is raised. For undo, redo and clear all,
            // ChangeMainToolIcon leaves the icon as it was.
            ChangeMainToolIcon(parameter.selectTool);
            // The whole ToolParams goes into the arguments as their parameter.
            CustomRoutedEventArgs<ToolPenInfo> eventArgs = new CustomRoutedEventArgs<ToolPenInfo>(ToolParamsChangedEvent, parameter);
            RaiseEvent(eventArgs);
        }

        #endregion
        #region 暴漏外部事件接口Undo
        /// <summary>
        /// Bubbling routed events for undo, redo and clear all follow the same add/remove pattern
        /// as ToolParamsChanged.
        /// </summary>
        public static readonly RoutedEvent UndoEvent =
          EventManager.RegisterRoutedEvent("Undo", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<string>), typeof(CToolsBar));

        [Description("Undo")]
        public event CustomEvent.CustomRoutedEventHandler<string> Undo
        {
            add { AddHandler(CToolsBar.UndoEvent, value); }
            remove { RemoveHandler(CToolsBar.UndoEvent, value); }
        }

        protected virtual void OnUndo(string parameter)
        {
            // Raises Undo with the given string as the payload; OnRedo below does the same for
            // Redo.
            CustomRoutedEventArgs<string> eventArgs = new CustomRoutedEventArgs<string>(UndoEvent, parameter);
            RaiseEvent(eventArgs);
        }

        #endregion
        #region 暴漏外部事件接口Redo
        public static readonly RoutedEvent RedoEvent =
       EventManager.RegisterRoutedEvent("Redo", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<string>), typeof(CToolsBar));

        [Description("Redo")]
        public event CustomEvent.CustomRoutedEventHandler<string> Redo
        {
            add { AddHandler(CToolsBar.RedoEvent, value); }
            remove { RemoveHandler(CToolsBar.RedoEvent, value); }
        }

        protected virtual void OnRedo(string parameter)
        {
            CustomRoutedEventArgs<string> eventArgs = new CustomRoutedEventArgs<string>(RedoEvent, parameter);
            RaiseEvent(eventArgs);
        }

        #endregion
        #region 暴漏外部事件接口ClearAll
        public static readonly RoutedEvent ClearAllEvent =
          EventManager.RegisterRoutedEvent("ClearAll", RoutingStrategy.Bubble, typeof(CustomEvent.CustomRoutedEventHandler<ToolPenInfo>), typeof(CToolsBar));

        [Description("Clear All")]
        public event CustomEvent.CustomRoutedEventHandler<ToolPenInfo> ClearAll
        {
            add { AddHandler(CToolsBar.ClearAllEvent, value); }
            remove { RemoveHandler(CToolsBar.ClearAllEvent, value); }
        }

        protected virtual void OnClearAll()
        {
            // Clear all carries a null payload.
            CustomRoutedEventArgs<ToolPenInfo> eventArgs = new CustomRoutedEventArgs<ToolPenInfo>(ClearAllEvent, null);
            RaiseEvent(eventArgs);
        }

        #endregion

        /// <summary>
        /// 根据底栏图标换班头部工具图标及颜色
        /// </summary>
        /// <param name="state"></param>
        private void ChangeMainToolIcon(ToolBarState state)
        {
            // Each lasting tool gets its own icon and header color. CLEARALL and any other state
            // leave both unchanged.
            switch (state)
            {
                case ToolBarState.PEN:
                    idImgCurTool.Source = new BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emark_pen_normal.png"));
                    idBtnToolVisible.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 177, 76));
                    break;
                case ToolBarState.ERASER:
                    idImgCurTool.Source = new BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emark_eraser_normal.png"));
                    idBtnToolVisible.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(87, 142, 232));
                    break;
                case ToolBarState.SPOTLIGHT:
                    idImgCurTool.Source = new BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emark_spotlight_normal.png"));
                    idBtnToolVisible.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(161, 126, 255));
                    break;
                case ToolBarState.COVERBOARD:
                    idImgCurTool.Source = new BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emark_coverboard_normal.png"));
                    idBtnToolVisible.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(222, 86, 122));
                    break;
                case ToolBarState.CLEARALL:
                    break;
                default:
                    break;
            }
        }
    }
}

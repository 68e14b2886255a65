/*
 * Hosts a single child in idRootLayout and lets it be dragged by touch or by mouse. The child is
 * either a WinRandSelection built from XML and a mode, or a WinCountDown built from a time. Touch
 * drags go through WPF manipulation events, which raise the touched element and translate its
 * MatrixTransform. Mouse drags record the press point, capture the mouse, and translate by the
 * pointer's offset on each move. Both paths end in CheckTranlate, which pulls the element back if
 * its centre left the control's bounds recorded at Loaded. The countdown's finish is forwarded as
 * TimeUpEvent, and Stop releases whichever child was created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using WiSelection;
using WiCountDown;

namespace LanvaTo.Views.TouchContainer
{
    /// <summary>
    /// TouchContainer.xaml 的互動邏輯
    /// </summary>
    public partial class TouchContainer : UserControl
    {
        /// <summary>
        /// These hold the control's own ActualWidth and ActualHeight, not the screen's. They stay 0
        /// until Loaded and are not updated afterwards.
        /// </summary>
        private double Screen_W, Screen_H;
        private WinRandSelection randomSelection;
        private WinCountDown countDown;
        int nType = 1; // 1: 倒数计时器, 2: 随机选取方块
        /// <summary>
        /// This event is raised with null event args, and only by a container built with the time
        /// constructor.
        /// </summary>
        public event EventHandler TimeUpEvent;

        /// <summary>
        /// 设定初值
        /// </summary>
        public TouchContainer(int mode, string strXML)
        {
            InitializeComponent();

            // Only one child is created per constructor, so the other child field stays null. Stop
            // relies on this.
            this.randomSelection = new WiSelection.WinRandSelection(strXML, mode);
            idRootLayout.Children.Add(this.randomSelection);
        }

        /// <summary>
        /// 设定初值
        /// </summary>
        public TouchContainer(int time)
        {
            InitializeComponent();

            this.countDown = new WiCountDown.WinCountDown(time);
            this.countDown.TimeFinish += countDown_TimeFinish;
            idRootLayout.Children.Add(this.countDown);
        }

        void countDown_TimeFinish(object sender, RoutedEventArgs e)
        {
            // With no subscribers, the countdown's finish is simply dropped.
            if (this.TimeUpEvent != null)
                this.TimeUpEvent(this, null);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            Screen_H = this.ActualHeight;
            Screen_W = this.ActualWidth;
        }

        //************以下开始是触控代码************//
        private void idRootLayout_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            //触发开始事件
            e.ManipulationContainer = idRootLayout; //指定操作容器，
            // Translate mode means rotation and scale deltas are never reported, so only position
            // changes.
            e.Mode = ManipulationModes.Translate; //线性移动操作, 触制仅处理平移Translate
            FrameworkElement element = e.Source as FrameworkElement;//设置目前被触的对象
            // This expects the touched element's parent to be a Panel.
            Panel content = element.Parent as Panel;
            for (int i = 0; i < content.Children.Count; i++)
            {
                // The touched element gets Count, which is above every other index. For example,
                // with 3 children and the second one touched, the Z-indexes become 0, 3, 2.
                Panel.SetZIndex(content.Children[i], content.Children[i] == element ? content.Children.Count : i);//谁触我就置顶谁
            }
        }

        /// <summary>
        /// Matrix is a struct, so Translate only changes the local copy. Assigning a new
        /// MatrixTransform is what moves the element. The method returns true when either
        /// translation component is non-zero.
        /// </summary>
        private bool DoManipulationMatrix(FrameworkElement element, ManipulationDelta delta)
        {
            bool isChangePos = false;
            //对某一组件进行线性矩阵变换
            MatrixTransform tranform = element.RenderTransform as MatrixTransform;
            // The element's RenderTransform must already be a MatrixTransform for this to work.
            Matrix matrix = tranform.Matrix;

            //移动距离
            double tranX = delta.Translation.X;
            double tranY = delta.Translation.Y;

            //移动矩阵变换
            matrix.Translate(delta.Translation.X, delta.Translation.Y);
            //衔接这次矩阵变换到实际对象中
            element.RenderTransform = new MatrixTransform(matrix);

            if (tranX != 0 || tranY != 0)
                isChangePos = true;

            return isChangePos;
        }

        private void idRootLayout_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            //正在操作中
            FrameworkElement element = e.Source as FrameworkElement;
            isChange = DoManipulationMatrix(element, e.DeltaManipulation);
        }

        bool isChange = false;

        private void idRootLayout_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            //触控结束事件

            // 拖曳超出视窗处理
            FrameworkElement element = e.Source as FrameworkElement;
            // Once the gesture ends, the element is pulled back if its centre lies outside the
            // control.
            ValidInScreenArea(element, e.TotalManipulation);

            isChange = false;
        }

        /// <summary>
        /// Measures in element coordinates, which include the render transform. After each
        /// translation, the pointer sits back at the press point relative to the element. For
        /// example, pressing at (10,10) and moving to (15,12) translates by (5,2), after which the
        /// pointer reads (10,10) again, so each move applies only the new increment.
        /// </summary>
        private Vector GetPositionTranslate(FrameworkElement element, MouseEventArgs e)
        {
            //主要是解决滑鼠滑未同步的问题，不可替代。
            //第一步，取滑鼠在FrameworkElement的位置
            Point itemPostion;
            // When mouse input was promoted from a stylus or touch, the position is read from that
            // device.
            if (e.StylusDevice != null)
            {
                itemPostion = e.StylusDevice.GetPosition(element);
            }
            else
            {
                itemPostion = e.GetPosition(element);
            }

            //第二步，取滑鼠按住时和目前位置的偏移值，targetPoint是在按住滑鼠时的获取的坐标值
            return new Vector { X = itemPostion.X - targetPoint.X, Y = itemPostion.Y - targetPoint.Y };
        }
        private Point targetPoint; // 记录滑鼠或触控按下时的指向坐标位置
        FrameworkElement targetElement;

        private void idRootLayout_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //按滑鼠按下时先捕获画布，记录滑鼠按下时的坐标

            targetElement = e.Source as FrameworkElement;
            if (targetElement != null)
            {
                if (e.StylusDevice != null)
                {
                    targetPoint = e.StylusDevice.GetPosition(targetElement);
                }
                else
                {
                    targetPoint = e.GetPosition(targetElement);
                }
                // Capturing keeps move events coming even if the pointer runs ahead of the
                // element.
                targetElement.CaptureMouse();

            }
        }

        private void idRootLayout_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = Mouse.Captured as FrameworkElement;
            // Dragging needs a recorded target, an active capture and a held left button.
            if (targetElement != null && element != null && e.LeftButton == MouseButtonState.Pressed)
            {
                //1，当左手滑鼠按下，且画布已被获取，则操作组件偏移
                Vector vector = GetPositionTranslate(targetElement, e);
                // DoManipulationMatrix reads only Translation, so the rotation, scale and
                // expansion values here have no effect.
                ManipulationDelta delta = new ManipulationDelta(
                    vector,
                    0d,
                    new Vector(0d, 0d),
                    new Vector(0d, 0d));
                bool isChangePos = DoManipulationMatrix(targetElement, delta); //操作组件偏移, 判断是否改变位置啦
                if (isChangePos == true)
                    isChange = true;
            }
        }

        private void idRootLayout_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Capture is released on any button up, even when no drag was started.
            Mouse.Capture(null);
            if (targetElement != null)
            {
                CheckTranlate(targetElement);
                isChange = false;
                targetElement = null;
            }
        }

        private void TranslateControl(FrameworkElement element, double offsetX, double offsetY)
        {
            MatrixTransform tranform = element.RenderTransform as MatrixTransform; //对某一组件进行线性矩阵变换
            Matrix matrix = tranform.Matrix;
            //移动矩阵变换
            matrix.Translate(offsetX, offsetY);
            //衔接这次矩阵变换到实际对象中
            element.RenderTransform = new MatrixTransform(matrix);
        }

        /// <summary>
        /// Returns the element's centre relative to the ancestor, which defaults to this control.
        /// The transformed origin is offset by half the scaled size. For example, a 200×100 element
        /// at origin (50,40) with M11 = M22 = 1 gives a centre of (150,90).
        /// </summary>
        private Point GetScreenPositon(FrameworkElement element, UIElement parent = null)
        {
            UIElement ancestor = parent;
            if (ancestor == null)
            {
                ancestor = this;
            }
            // 为了解决滑鼠滑未同步的问题
            GeneralTransform gtf = element.TransformToAncestor(ancestor);
            //点在父容器内的位置为直的坐标+偏移的坐标
            Point position = gtf.Transform(new Point(0, 0));
            MatrixTransform tranform = element.RenderTransform as MatrixTransform;

            //确定组件的宽度和高度
            double offsetX = element.ActualWidth * tranform.Matrix.M11;//横跨的宽度，M11 所占比率
            double offsetY = element.ActualHeight * tranform.Matrix.M22;
            position.X = position.X + offsetX / 2;
            position.Y = position.Y + offsetY / 2;
            return position;
        }

        private void CheckTranlate(FrameworkElement element)
        {
            double moveX = 0;
            double moveY = 0;
            // Each axis is clamped on its own, so the centre lands on the nearest edge. For
            // example, with Screen_W at 800, a centre X of 850 gives moveX -50, and a centre X of
            // -30 gives moveX 30.
            Point center = GetScreenPositon(element, this);
            if (center.X < 0)
            {
                //超出左边
                moveX = -center.X;
            }
            else if (center.X > Screen_W)
            {
                //超出右边
                moveX = Screen_W - center.X;
            }

            if (center.Y < 0)
            {
                //超出上边
                moveY = -center.Y;
            }
            else if (center.Y > Screen_H)
            {
                //超出下边
                moveY = Screen_H - center.Y;
            }
            // The int casts truncate, so corrections under one pixel on both axes are skipped. For
            // example, a moveX of 0.6 is treated as 0.
            if ((int)moveX != 0 || (int)moveY != 0)
                TranslateControl(element, moveX, moveY);
        }
        private void ValidInScreenArea(FrameworkElement element, ManipulationDelta delta)
        {
            CheckTranlate(element);
        }

        public void Stop()
        {
            // The null checks cover the child that this constructor never created.
            if (this.countDown != null) this.countDown.Release();
            if (this.randomSelection != null) this.randomSelection.Release();
        }

    }
}

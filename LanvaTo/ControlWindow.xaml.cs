/*
 * Shows a draggable floating key in a topmost window sized to the primary screen, and opens a menu
 * view when the key is clicked. Touch manipulation and mouse drags both move the key by
 * translating its MatrixTransform and set the shared isChanged flag. On release,
 * CalculateMoveToPosition finds which triangle holds the key's clamped center, picks the nearest
 * screen edge from it, and snaps the key flush against that edge. A click is a mouse up without
 * movement, or a touch click. It builds the Sudoku view lazily from Modules.xml and hides the key;
 * a selection in that view removes the view and raises the chosen item as the bubbling SendCommand
 * routed event. A display settings change resizes the window and restores the matrix saved on
 * first load; if the size changed, it also places the key back at the right edge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Microsoft.Win32;


namespace LanvaTo
{
    /// <summary>
    /// Interaction logic for ControlWindow.xaml
    /// </summary>

    public partial class ControlWindow : Window
    {
        /// <summary>
        /// True until the first Loaded has stored defaultMatrix, so later Loaded events keep the
        /// matrix from before any drag.
        /// </summary>
        bool isFirst = true;
        int ProjectType;
        /// <summary>
        /// The key's render matrix as it was on first load; SystemDisplaySettingsChanged restores
        /// it, which removes every drag offset.
        /// </summary>
        Matrix defaultMatrix;
        double screen_w, screen_h;
        /// <summary>
        /// Screen size seen at the last placement; compared with screen_w/screen_h to tell whether
        /// a display change really changed the size.
        /// </summary>
        double PreScreen_W, PreScreen_H;
        /// <summary>
        /// Set whenever a touch or mouse drag moved the key; the completion handlers snap only, or
        /// at least first, when it is set, and clear it afterwards.
        /// </summary>
        bool isChanged;
        /// <summary>
        /// Set after a resize has placed the key again, so the next idMainLayout manipulation
        /// completion snaps it even if it did not move.
        /// </summary>
        bool isDisplayChanged;
        /// <summary>
        /// Set by a touch click and cleared by any manipulation delta; while set,
        /// idMainLayout_ManipulationCompleted skips snapping, so a tap does not move the key.
        /// </summary>
        bool isTouchEvent;
        /// <summary>
        /// Set only when a manipulation starts on idMainKeyCanvas, so the canvas delta and
        /// completion handlers act just for gestures that began there.
        /// </summary>
        bool isManipulation;
        /// <summary>
        /// One shared storyboard, created on first use and reset before each new animation.
        /// </summary>
        Storyboard _storyboard;
        private int CurrentAppBarEdge = (int)AppbarAlignmentType.RIGHT;
        public enum AppBarPosType
        {
            AT_LEFT = 1,
            AT_TOP = 2,
            AT_RIGHT = 3,
            AT_BOTTOM = 4
        }
        private enum AppbarAlignmentType
        {
            Left = 0,
            TOP,
            RIGHT,
            BOTTOM,
            None
        }

        /// <summary>
        /// CLR wrapper for SendCommandRoutedEvent, so handlers can be attached with += in code or
        /// in XAML.
        /// </summary>
        [Description("SudokuClickEvent")]
        public event Classes.CustomEvent.CustomRoutedEventHandler<object> SendCommand
        {
            add { AddHandler(SendCommandRoutedEvent, value); }
            remove { RemoveHandler(SendCommandRoutedEvent, value); }
        }

        /// <summary>
        /// Registered as Bubble, so the event travels from this window up to its ancestors in the
        /// element tree.
        /// </summary>
        public static readonly RoutedEvent SendCommandRoutedEvent =
            EventManager.RegisterRoutedEvent("SendCommand", RoutingStrategy.Bubble, typeof(Classes.CustomEvent.CustomRoutedEventHandler<object>), typeof(ControlWindow));


        /// <summary>
        /// Wraps the new and old values in CustomRoutedEventArgs and raises SendCommand on this
        /// window; sudoku_SudokuClick calls it with the selected item's parameters.
        /// </summary>
        protected virtual void OnSendCommand(Object newObj, Object oldObj = null)
        {
            Classes.CustomRoutedEventArgs<object> args = new Classes.CustomRoutedEventArgs<object>(SendCommandRoutedEvent, newObj, oldObj);
            this.RaiseEvent(args);
        }

        public ControlWindow(int projectType = 0)
        {
            InitializeComponent();
            // Chooses which menu layout GetAppMenuData builds; any value other than the Sudoku and
            // iClass types leaves the menu collection null.
            ProjectType = projectType;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetFullScreenMode(true);
            // Removed first, so a second Loaded keeps one handler.
            SystemEvents.DisplaySettingsChanged -= new EventHandler(SystemDisplaySettingsChanged);
            SystemEvents.DisplaySettingsChanged += new EventHandler(SystemDisplaySettingsChanged);

            // The code requires idMainkeyBorder.RenderTransform to be a MatrixTransform; any other
            // transform makes the cast yield null and the next line throw.
            MatrixTransform transform = idMainkeyBorder.RenderTransform as MatrixTransform;
            Matrix localmatrix = transform.Matrix;
            if (isFirst)
            {
                this.defaultMatrix = localmatrix;
                isFirst = false;
            }
        }

        private void SystemDisplaySettingsChanged(object sender, EventArgs e)
        {
            // Passing false updates screen_w/screen_h to the new primary screen size without
            // resetting PreScreen_W/H, so the comparison below can detect a real change.
            SetFullScreenMode(false);
            // Restoring the first-load matrix undoes every drag and snap. After this, the key's
            // position comes only from its Canvas.Right/Bottom values.
            idMainkeyBorder.RenderTransform = new MatrixTransform(defaultMatrix);
            if ((PreScreen_W != screen_w) || (PreScreen_H != screen_h))
            {
                PreScreen_W = screen_w;
                PreScreen_H = screen_h;
                isDisplayChanged = true;
                double posX = 0;
                // The key is placed against the right edge, with its bottom half a screen up; for
                // a 1920x1080 screen that gives Right 0 and Bottom 541.
                double posY = screen_h / 2;
                Canvas.SetRight(idMainkeyBorder, posX);
                Canvas.SetBottom(idMainkeyBorder, posY + 1);
            }
        }

        private void SetFullScreenMode(bool isFirst = false)
        {
            // SystemParameters gives the primary screen size in device-independent units, the same
            // units as Window.Top/Left/Width/Height.
            double screenWidth = SystemParameters.PrimaryScreenWidth;
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            // The window is forced back to Normal before it is sized, because
            // Top/Left/Width/Height only take effect on a window in Normal state.
            this.WindowState = System.Windows.WindowState.Normal;
            this.Topmost = true;
            // Placing the window at 0,0 with the screen's size makes window coordinates equal
            // primary-screen coordinates; every bounds check in this class relies on that.
            this.Top = 0.0;
            this.Left = 0.0;
            this.Width = screenWidth;
            this.Height = screenHeight;
            screen_w = screenWidth;
            screen_h = screenHeight;
            // This parameter shadows the field of the same name; only the call from Window_Loaded
            // passes true, to set the baseline size and show the key at its start position.
            if (isFirst)
            {
                PreScreen_W = screenWidth;
                PreScreen_H = screenHeight;
                double posX = 0;
                double posY = screen_h / 2;
                Canvas.SetRight(idMainkeyBorder, posX);
                Canvas.SetBottom(idMainkeyBorder, posY);
                idMainkeyBorder.Visibility = Visibility.Visible;
            }
        }

        private void idMainLayout_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Reporting deltas against the canvas keeps translations in canvas coordinates, so
            // they can be added straight to the key's matrix; only translation is allowed.
            e.ManipulationContainer = idMainKeyCanvas;
            e.Mode = ManipulationModes.Translate;
        }

        /// <summary>
        /// Returns whether moving the element's top-left by tranX/tranY keeps a box the size of
        /// idMainkeyBorder, not of the element, entirely within 0..screen_w and 0..screen_h.
        /// </summary>
        private bool CheckElementInArea(UIElement element, double tranX, double tranY)
        {
            Point p1 = GetObjScreenPos(element);
            double v_width = idMainkeyBorder.ActualWidth;
            double v_height = idMainkeyBorder.ActualHeight;
            if (p1.X + tranX >= 0 && p1.X + v_width + tranX <= screen_w &&
                 p1.Y + tranY >= 0 && p1.Y + v_height + tranY <= screen_h)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clamps a horizontal move so the box stays within 0..screen_w; the left bound is checked
        /// first. For example, with currPos.X 10 and tranX -30 the result is -10.
        /// </summary>
        private double CheckElementAlignHor(UIElement element, double tranX, Point currPos, double v_width)
        {
            double validTranX = tranX;
            if (currPos.X + tranX < 0)
            {
                validTranX = -currPos.X;
            }
            else if (currPos.X + v_width + tranX > screen_w)
            {
                validTranX = (screen_w - currPos.X - v_width);
            }
            return validTranX;
        }

        /// <summary>
        /// Vertical counterpart of CheckElementAlignHor, clamping to 0..screen_h.
        /// </summary>
        private double CheckElementAlignVer(UIElement element, double tranY, Point currPos, double v_height)
        {
            double validTranY = tranY;
            if (currPos.Y + tranY < 0)
            {
                validTranY = -currPos.Y;
            }
            else if (currPos.Y + v_height + tranY > screen_h)
            {
                validTranY = (screen_h - currPos.Y - v_height);
            }
            return validTranY;
        }


        /// <summary>
        /// Adds the delta's translation to the element's current matrix. Matrix is a value type, so
        /// the translated copy must be assigned back through a new MatrixTransform. The method
        /// returns true in every case.
        /// </summary>
        private bool OnDoManipulationMatrix(FrameworkElement element, ManipulationDelta delta)
        {
            Point p1 = GetObjScreenPos(element);
            MatrixTransform transform = element.RenderTransform as MatrixTransform;
            Matrix localmatrix = transform.Matrix;

            localmatrix.Translate(delta.Translation.X, delta.Translation.Y);
            element.RenderTransform = new MatrixTransform(localmatrix);
            return true;
        }

        private void idMainLayout_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            FrameworkElement element = e.Source as FrameworkElement;
            // A drag that starts on the inner button is redirected to the border, so the whole key
            // moves as one piece.
            if ((element.Name == "idMainkeyBorder") || (element.Name == "idBtnMainKey"))
            {
                element = idMainkeyBorder;
            }
            isChanged = OnDoManipulationMatrix(element, e.DeltaManipulation);
            // Any movement cancels a pending touch click, so the completion handler snaps the key
            // instead of ignoring the gesture.
            isTouchEvent = false;
        }

        /// <summary>
        /// Evaluates the line equation A*x + B*y + C at the point: zero on the line, and the sign
        /// tells which side the point lies on.
        /// </summary>
        private double CalculateLineStyle(double A, double B, double C, Point point)
        {
            return (A * point.X + B * point.Y + C);
        }

        /// <summary>
        /// A, B and C describe the line through p1 and p2, giving zero at both points. For example,
        /// with p1 (0,0), p2 (10,0), point (5,3) and referent (5,5), the values are -30 and -50;
        /// their product is positive, so the result is true.
        /// </summary>
        private bool CheckPointSameSide(Point p1, Point p2, Point referent, Point point)
        {
            double A = (p2.Y - p1.Y);
            double B = (p1.X - p2.X);
            double C = (p2.X * p1.Y - p1.X * p2.Y);
            // The value is truncated to int, so any point whose line value is strictly between -1
            // and 1 counts as lying on the line and is accepted.
            if ((int)CalculateLineStyle(A, B, C, point) == 0) {
                return true;
            }
            if (CalculateLineStyle(A, B, C, point) * CalculateLineStyle(A, B, C, referent) > 0)
            {
                return true;
            }
            return false;
        }

        private bool CheckFirstSameSide(Point p1, Point p2, Point p3, Point point)
        {
            return CheckPointSameSide(p1, p2, p3, point);
        }

        private bool CheckSecondSameSide(Point p2, Point p3, Point p1, Point point)
        {
            return CheckPointSameSide(p2, p3, p1, point);
        }

        private bool CheckThirdSameSide(Point p3, Point p1, Point p2, Point point)
        {
            return CheckPointSameSide(p3, p1, p2, point);
        }

        /// <summary>
        /// Checks each edge against the vertex opposite it, so the point is accepted if it is
        /// inside the triangle or on an edge, within the tolerance above.
        /// </summary>
        private bool CheckInTriangle(Point p1, Point p2, Point p3, Point point)
        {
            if (CheckFirstSameSide(p1, p2, p3, point) && CheckSecondSameSide(p2, p3, p1, point) && CheckThirdSameSide(p3, p1, p2, point)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the element's center clamped into the screen rectangle. For example, on a
        /// 1920x1080 screen, currPos (1900,500) with size 100x80 gives a center of (1950,540),
        /// which is clamped to (1920,540).
        /// </summary>
        private Point GetElementValidPoint(Point currPos, double v_width, double v_height)
        {
            double center_x = currPos.X + v_width / 2;
            double center_y = currPos.Y + v_height / 2;
            if (center_x < 0)
            {
                center_x = 0;
            }else if (center_x > screen_w)
            {
                center_x = screen_w;
            }
            if(center_y < 0)
            {
                center_y = 0;
            }
            else if (center_y > screen_h)
            {
                center_y = screen_h;
            }
            return new Point(center_x, center_y);
        }

        private AppbarAlignmentType DoJudgeMainKeyAlign(FrameworkElement element)
        {
            Point currPos = GetObjScreenPos(element);
            double v_width = element.ActualWidth;
            double v_height = element.ActualHeight;
            // The four points lie half a screen beyond each corner, so the lines from the screen
            // center to them run through the screen's corners. The four triangles therefore split
            // the screen along its diagonals into top, right, bottom and left zones.
            Point Point_LT = new Point(-screen_w / 2, -screen_h / 2);
            Point Point_RT = new Point(screen_w + screen_w / 2, -screen_h / 2);
            Point Point_RB = new Point(screen_w + screen_w / 2, screen_h + screen_h / 2);
            Point Point_LB = new Point(-screen_w / 2, screen_h + screen_h / 2);
            Point Point_Center = new Point(screen_w / 2, screen_h / 2);
            // Clamping the center keeps a key dragged partly off screen inside one of the zones.
            Point validPoint = GetElementValidPoint(currPos, v_width, v_height);
            return JudgeElementAlignEdge(Point_LT, Point_RT, Point_RB, Point_LB, Point_Center, validPoint);
        }

        private bool CheckIsLeftArea(Point p4, Point p1, Point p5, Point pPoint)
        {
            return CheckInTriangle(p4, p1, p5, pPoint);
        }

        private bool CheckIsTopArea(Point p1, Point p2, Point p5, Point pPoint)
        {
            return CheckInTriangle(p1, p2, p5, pPoint);
        }

        private bool CheckIsRightArea(Point p2, Point p3, Point p5, Point pPoint)
        {
            return CheckInTriangle(p2, p3, p5, pPoint);
        }

        private bool CheckIsBottomArea(Point p3, Point p4, Point p5, Point pPoint)
        {
            return CheckInTriangle(p3, p4, p5, pPoint);
        }

        /// <summary>
        /// p1 to p4 are the extended corners, clockwise from top-left, and p5 is the screen center.
        /// Top and bottom are tested first, so a point on a diagonal is given to top or bottom
        /// rather than left or right.
        /// </summary>
        private AppbarAlignmentType JudgeElementAlignEdge(Point p1, Point p2, Point p3, Point p4,
            Point p5, Point pPoint)
        {
            AppbarAlignmentType ret = AppbarAlignmentType.None;
            if(CheckIsTopArea(p1, p2, p5, pPoint))
            {
                ret = AppbarAlignmentType.TOP;
            }else if(CheckIsBottomArea(p3, p4, p5, pPoint))
            {
                ret = AppbarAlignmentType.BOTTOM;
            }else if(CheckIsLeftArea(p4, p1, p5, pPoint))
            {
                ret = AppbarAlignmentType.Left;
            }else if(CheckIsRightArea(p2, p3, p5, pPoint))
            {
                ret = AppbarAlignmentType.RIGHT;
            }
            return ret;
        }

        /// <summary>
        /// With left 0 and right equal to the width, returns the shift that brings the box back
        /// inside horizontally, or 0 if it already fits. For example, X -20 gives 20; X 1850 with
        /// width 100 on a 1920-wide screen gives -30.
        /// </summary>
        private double GetValidTranslateHor(Point currPos, double left, double right)
        {
            double ret = 0;
            if (currPos.X - left <0)
            {
                ret = left - currPos.X;
            }else if(currPos.X + right > screen_w)
            {
                ret = screen_w - (currPos.X + right);
            }
            return ret;
        }

        private double GetValidTranslateVer(Point currPos, double top, double bottom)
        {
            double ret = 0;

            if (currPos.Y - top < 0)
            {
                ret = top - currPos.Y;
            }
            else if (currPos.Y + bottom > screen_h)
            {
                ret = screen_h - (currPos.Y + bottom);
            }
            return ret;
        }   

        /// <summary>
        /// currPos is the window position of the element's local point (offsetX, offsetY), which is
        /// its top-left when both offsets are 0. The edge itself is judged from the position
        /// without the offsets.
        /// </summary>
        private void CalculateMoveToPosition(FrameworkElement element, double offsetX = 0, double offsetY = 0)
        {
            Point p1 = GetObjScreenPos(element, null, offsetX, offsetY);
            double v_width = element.ActualWidth;
            double v_height = element.ActualHeight;
            Point currPos = new Point(p1.X, p1.Y);
            AppbarAlignmentType edge = DoJudgeMainKeyAlign(element);
            double tranX = 0, tranY = 0;
            // For each edge, the key is moved flush to that edge and shifted along it only if it
            // overflows. None takes the right-edge case. For example, RIGHT on a 1920-wide screen
            // with X 1500 and width 100 gives tranX 320.
            switch (edge)
            {
                case AppbarAlignmentType.TOP:
                    tranX = GetValidTranslateHor(currPos, 0, v_width);
                    tranY = -currPos.Y;
                    break;
                case AppbarAlignmentType.BOTTOM:
                    tranX = GetValidTranslateHor(currPos, 0, v_width);
                    tranY = screen_h - (currPos.Y + v_height);
                    break;
                case AppbarAlignmentType.Left:
                    tranX = -currPos.X;
                    tranY = GetValidTranslateVer(currPos, 0, v_height);
                    break;
                case AppbarAlignmentType.RIGHT:
                    tranX = screen_w - (currPos.X + v_width);
                    tranY = GetValidTranslateVer(currPos, 0, v_height);
                    break;
                default:
                    tranX = screen_w - (currPos.X + v_width);
                    tranY = GetValidTranslateVer(currPos, 0, v_height);
                    break;
            }
            // The snap is applied at once, by adding to the render matrix.
            TranslateUIElement(element, tranX, tranY);
        }

        private void HandlerMainKeyToEdge(FrameworkElement element, double offsetX = 0, double offsetY = 0)
        {
            CalculateMoveToPosition(element, offsetX, offsetY);
        }

        private void idMainLayout_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // The mask is collapsed on every completion, including touch clicks that return early
            // below.
            idMainKeyMask.Visibility = Visibility.Collapsed;
            if (isTouchEvent)
            {
                return;
            }
            FrameworkElement element = e.Source as FrameworkElement;
            if ((element.Name == "idMainkeyBorder") || (element.Name == "idBtnMainKey"))
            {
                element = idMainkeyBorder;
            }

            // Both flags are cleared before snapping, so a later completion without movement
            // leaves the key where it is.
            if (isChanged || isDisplayChanged)
            {
                isChanged = false;
                isDisplayChanged = false;
                HandlerMainKeyToEdge(element);
            }
        }

        /// <summary>
        /// Stops and empties the shared storyboard before reuse, then animates the given property
        /// from one value to the other over one second. It starts only when the element is a
        /// Border.
        /// </summary>
        private void DoTranslantAnimation(UIElement element, PropertyPath property, double from, double to)
        {
            if (_storyboard == null)
            {
                _storyboard = new Storyboard();
                _storyboard.Completed += new EventHandler(_storyboard_Completed);
            }
            else
            {
                _storyboard.Stop();
                _storyboard.Children.Clear();
            }
            Storyboard.SetTarget(_storyboard, element);
            Storyboard.SetTargetProperty(_storyboard, property);
            DoubleAnimation da = new DoubleAnimation(from, to, new Duration(TimeSpan.FromSeconds(1)));
            _storyboard.Children.Add(da);
            if (element is System.Windows.Controls.Border)
            {
                (element as System.Windows.Controls.Border).BeginStoryboard(_storyboard);
            }
        }

        void _storyboard_Completed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Returns the position relative to the given ancestor, or to this window by default.
        /// Because the window sits at 0,0 with the primary screen's size, this equals the
        /// primary-screen position. TransformToAncestor throws if control is not a descendant of
        /// the target.
        /// </summary>
        private Point GetObjScreenPos(UIElement control, UIElement parent = null, double offsetX = 0, double offsetY = 0)
        {
            UIElement target = parent;
            if (target == null)
            {
                target = this;
            }
            GeneralTransform gf = control.TransformToAncestor(target);
            return gf.Transform(new Point(offsetX, offsetY));
        }

        private void TranslateUIElement(UIElement element, double offsetX, double offsetY)
        {

            // Like OnDoManipulationMatrix, this needs a MatrixTransform and writes the translated
            // copy back as a new transform.
            MatrixTransform transform = element.RenderTransform as MatrixTransform;
            Matrix localmatrix = transform.Matrix;
            localmatrix.Translate(offsetX, offsetY);
            element.RenderTransform = new MatrixTransform(localmatrix);
        }

        /// <summary>
        /// If the Border is not strictly inside the screen, translates idMainkeyBorder, whatever
        /// element was passed, by the amount that brings it back. For example, p1.Y -15 gives
        /// offsetY 15. If the element is wider than the screen, the right-edge check runs second
        /// and its offset wins.
        /// </summary>
        private void ValidControlArea(UIElement element)
        {
            if (element is System.Windows.Controls.Border)
            {
                Point p1 = GetObjScreenPos(element);
                double v_width = (element as System.Windows.Controls.Border).ActualWidth;
                double v_height = (element as System.Windows.Controls.Border).ActualHeight;
                if (p1.X > 0 && p1.X + v_width < screen_w && p1.Y > 0 && p1.Y + v_height < screen_h)
                {
                    return;
                }
                double offsetX = 0;
                double offsetY = 0;
                if (p1.X < 0)
                {
                    offsetX = Math.Abs(p1.X);
                }
                if (p1.X + v_width > screen_w)
                {
                    offsetX = screen_w - (p1.X + v_width);
                }
                if (p1.Y < 0)
                {
                    offsetY = Math.Abs(p1.Y);
                }
                if (p1.Y + v_height > screen_h)
                {
                    offsetY = screen_h - (p1.Y + v_height);
                }
                TranslateUIElement(idMainkeyBorder, offsetX, offsetY);
            }
        }

        private void DoMainKeyClickEvent()
        {
            ShowSudoKuView();
        }

        private void SetMainKeyVisible(bool value)
        {
            if (value)
            {
                idMainkeyBorder.Visibility = Visibility.Visible;
            }
            else
            {
                idMainkeyBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void idBtnMainKey_Click(object sender, RoutedEventArgs e)
        {
            DoMainKeyClickEvent();
        }

        /// <summary>
        /// Marks the press as a touch click so that the idMainLayout completion handler that
        /// follows does not snap the key.
        /// </summary>
        private void idBtnMainKey_TouchClick(object sender, RoutedEventArgs e)
        {
            isTouchEvent = true;
            DoMainKeyClickEvent();
        }

        private void idMainKeyCanvas_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = idMainKeyCanvas;
            e.Mode = ManipulationModes.Translate;
            // Marks that this gesture belongs to the canvas handlers; the completion handler
            // clears the mark.
            isManipulation = true;
        }

        private void idMainKeyCanvas_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (isManipulation)
            {
                FrameworkElement element = e.Source as FrameworkElement;
                if ((element.Name == "idMainkeyBorder") || (element.Name == "idBtnMainKey"))
                {
                    element = idMainkeyBorder;
                }
                isChanged = OnDoManipulationMatrix(element, e.DeltaManipulation);
                isTouchEvent = false;
            }
        }

        private void idMainKeyCanvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (isManipulation)
            {
                FrameworkElement element = e.Source as FrameworkElement;
                if ((element.Name == "idMainkeyBorder") || (element.Name == "idBtnMainKey"))
                {
                    element = idMainkeyBorder;
                }
                // Unlike the idMainLayout path, this snaps on every canvas manipulation
                // completion, whether or not the key moved.
                HandlerMainKeyToEdge(element);
                // Cleared so that a later mouse click is not taken for this drag.
                isChanged = false;
                isManipulation = false;
            }
        }

        Controls.CProgressRing progressRing;
        /// <summary>
        /// Creates the ring once and keeps the instance; any exception from the constructor is
        /// caught and ignored, leaving the field null.
        /// </summary>
        private void showProgressRing()
        {
            try
            {
                if (progressRing == null)
                {
                    progressRing = new Controls.CProgressRing();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only drops the reference, so the next showProgressRing creates a new instance.
        /// </summary>
        private void removeProgressRing()
        {
            try
            {
                if (progressRing != null)
                {
                    progressRing = null;
                }
            }
            catch (Exception)
            {

            }
        }

        Controls.NineListView.CDViewCollection dvCollection;
        Views.AppMenus.Sudoku sudoku;
        /// <summary>
        /// Builds the view only when none exists. The layout sizes passed here match those
        /// GetAppMenuData gives the collection. If ProjectType matches neither menu type,
        /// dvCollection is still null when it is passed in.
        /// </summary>
        private void ShowSudoKuView()
        {
            if (sudoku == null)
            {
                GetAppMenuData(ProjectType);
                double line_width, line_height, item_width, item_height, column_width;
                line_width = 281d;
                line_height = 136d;
                item_width = 106d;
                item_height = 145d;
                column_width = 145d;
                sudoku = new Views.AppMenus.Sudoku(dvCollection, 15, 9, 3, line_width, line_height, item_width, item_height, column_width, 105d);
                sudoku.SudokuClick += new Classes.CustomEvent.CustomRoutedEventHandler<object>(sudoku_SudokuClick);
                sudoku.Close += new RoutedEventHandler(sudoku_Close);
            }
            // The Contains check keeps a repeated click from adding the same view to the layer
            // twice.
            if (!idAppMenuLayer.Children.Contains(sudoku))
            {
                idAppMenuLayer.Children.Add(sudoku);
            }
            // Hidden, unlike Collapsed, keeps the key's layout space while the menu is open.
            idMainkeyBorder.Visibility = Visibility.Hidden;
        }

        private void sudoku_Close(object sender, RoutedEventArgs e)
        {
            RemoveSudoKuView();
        }

        /// <summary>
        /// Discards the view, so the next click builds a new one from the cached dvCollection, and
        /// shows the key again.
        /// </summary>
        private void RemoveSudoKuView()
        {
            if (sudoku != null)
            {
                if (idAppMenuLayer.Children.Contains(sudoku))
                {
                    idAppMenuLayer.Children.Remove(sudoku);
                }
                sudoku = null;
            }
            idMainkeyBorder.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The menu is closed before the command is raised, so handlers of SendCommand run with the
        /// key visible again.
        /// </summary>
        private void sudoku_SudokuClick(object sender, Classes.CustomRoutedEventArgs<object> e)
        {
            RemoveSudoKuView();
            OnSendCommand(e.param, e.oldParam);
        }

        /// <summary>
        /// The collection is loaded only once. An empty menupath falls back to Modules.xml in the
        /// application's base directory, and the project type chooses the NINE_SPLIT_BOTTOM_SINGLE
        /// or NINE_SPLIT_TOP_SINGLE layout.
        /// </summary>
        private void GetAppMenuData(int type = 0, string menupath = "")
        {
            if (dvCollection == null)
            {
                if (menupath == "")
                {
                    menupath = AppDomain.CurrentDomain.BaseDirectory + "Modules.xml";
                }
                switch (type)
                {
                    case (int)ProjectTypes.Sudoku:
                        dvCollection = new Controls.NineListView.CDViewCollection(menupath, 9, 281d, 136d, 106d, (int)Controls.NineListView.NineType.NINE_SPLIT_BOTTOM_SINGLE, 145d, 145d, 105, "");
                        break;
                    case (int)ProjectTypes.iClass:
                        dvCollection = new Controls.NineListView.CDViewCollection(menupath, 9, 281d, 136d, 106d, (int)Controls.NineListView.NineType.NINE_SPLIT_TOP_SINGLE, 145d, 145d, 105, "");
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Public toggle for idMainBody; Collapsed removes it from layout entirely.
        /// </summary>
        public void ShowWindowContent(bool value)
        {
            if (value)
            {
                idMainBody.Visibility = Visibility.Visible;
            }
            else
            {
                idMainBody.Visibility = Visibility.Collapsed;

            }
        }

        Point targetPoint;
        FrameworkElement targetElement;
        /// <summary>
        /// Returns how far the pointer has moved from the grab point, in the element's own
        /// coordinates. When the event came from a stylus, the stylus position is used. For
        /// example, a grab at (20,15) and a pointer now at (27,10) give (7,-5).
        /// </summary>
        Vector GetPositionTranslate(FrameworkElement element, MouseEventArgs e)
        {
            Point p1;
            if (e.StylusDevice != null)
            {
                p1 = e.StylusDevice.GetPosition(element);
            }
            else
            {
                p1 = e.GetPosition(element);
            }
            Vector vector = new Vector();
            vector.X = p1.X - targetPoint.X;
            vector.Y = p1.Y - targetPoint.Y;
            return vector;
        }

        /// <summary>
        /// Resolves the element to drag. A press on content inside a button, up to two levels deep,
        /// is redirected to the Button itself. The grab point is then recorded and the mouse
        /// captured, so moves outside the element still arrive.
        /// </summary>
        private void idMainKeyCanvas_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            {
                targetElement = e.Source as FrameworkElement;
                if (targetElement != null)
                {
                    if (targetElement.Name != "idMainkeyBorder")
                    {
                        if (targetElement.Parent is Button)
                        {
                            targetElement = targetElement.Parent as FrameworkElement;
                        }
                        else if ((targetElement.Parent as FrameworkElement).Parent is Button)
                        {
                            targetElement = (targetElement.Parent as FrameworkElement).Parent as FrameworkElement;
                        }
                    }
                    if (e.StylusDevice != null)
                    {
                        targetPoint = e.StylusDevice.GetPosition(targetElement);
                    }
                    else
                    {
                        targetPoint = e.GetPosition(targetElement);

                    }
                    targetElement.CaptureMouse();
                }
            }
        }

        private void idMainKeyCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            {
                FrameworkElement target = Mouse.Captured as FrameworkElement;
                // Acts only while the left button is held and the mouse is captured. Each move
                // translates the element by the pointer's offset from the grab point, which puts
                // the grab point back under the pointer, so every event applies only the new
                // increment.
                if (targetElement != null && target != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    Vector vector = GetPositionTranslate(targetElement, e);
                    ManipulationDelta delta = new ManipulationDelta(vector, 0, new Vector(), new Vector());
                    OnDoManipulationMatrix(targetElement, delta);
                    // Any nonzero move marks the press as a drag.
                    if (vector.X != 0 || vector.Y != 0)
                    {
                        isChanged = true;
                    }
                }
            }
        }

        private void idMainKeyCanvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            {
                // Capture is released first, so the pointer is free whichever branch runs.
                Mouse.Capture(null);
                if (isChanged && (targetElement != null))
                {
                    Vector vector = GetPositionTranslate(targetElement, e);
                    // The remaining pointer offset since the last move is passed on, so the snap
                    // starts from where the pointer actually let go.
                    HandlerMainKeyToEdge(targetElement, vector.X, vector.Y);
                    isChanged = false;
                    targetElement = null;
                }
                else
                {
                    // Stylus presses are excluded so that a touch tap opens the menu only through
                    // the touch click path, not a second time here.
                    if (e.StylusDevice == null)
                    {
                        DoMainKeyClickEvent();
                    }
                }
            }

        }
    }
}

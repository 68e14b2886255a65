/*
 * A WPF user control that presents a drawing board: an ink canvas, a toolbar, a chosen background
 * and a close button. When the control loads it slides down into view and raises IsReady(true).
 * When it closes it slides back up and raises IsReady(false) and then CloseBoard. Toolbar changes
 * pass through CheckSelectedTool, which either forwards pen, eraser, undo, redo and clear commands
 * to the ink canvas or opens a mask layer for the spotlight and cover tools. On that layer a
 * freehand drag is tracked as a bounding box, and the mouse release turns it into either a
 * spotlight or a cover panel. A spotlight shows a cached snapshot of the board, clipped to a
 * rectangle or ellipse, and can be magnified. The device matrix taken in Loaded must exist before
 * any snapshot is captured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using IxvoZo.Modules.Classes;
using System.Runtime.InteropServices;
using static IxvoZo.Modules.Classes.CustomEvent;
using System.Windows.Interop;

namespace IxvoZo
{
    public partial class Blackboard : UserControl
    {
        #region eventhandler
        /// <summary>
        /// Bubbling routed event with a bool payload. It is raised with true when the entering
        /// slide finishes and with false when the leaving slide finishes.
        /// </summary>
        public static readonly RoutedEvent IsReadyEvent = EventManager.RegisterRoutedEvent("IsReady", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<bool>), typeof(Blackboard));
        [Description("Select Completed")]
        public event CustomRoutedEventHandler<bool> IsReady
        {
            add { AddHandler(IsReadyEvent, value); }
            remove { RemoveHandler(IsReadyEvent, value); }
        }
        /// <summary>
        /// Wraps the value in CustomRoutedEventArgs and raises it from this control, so ancestors
        /// receive it as it bubbles up.
        /// </summary>
        protected virtual void OnIsReady(bool param)
        {
            CustomRoutedEventArgs<bool> newEventArgs = new CustomRoutedEventArgs<bool>(IsReadyEvent, param);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Bubbling routed event raised once the closing slide ends, right after IsReady(false).
        /// </summary>
        public static readonly RoutedEvent CloseBoardEvent = EventManager.RegisterRoutedEvent("CloseBoard", RoutingStrategy.Bubble, typeof(CustomRoutedEventHandler<bool>), typeof(Blackboard));
        [Description("Select Completed")]
        public event CustomRoutedEventHandler<bool> CloseBoard
        {
            add { AddHandler(CloseBoardEvent, value); }
            remove { RemoveHandler(CloseBoardEvent, value); }
        }
        /// <summary>
        /// The payload is always true, so handlers learn only that the board has finished closing.
        /// </summary>
        protected virtual void OnCloseBoard()
        {
            CustomRoutedEventArgs<bool> newEventArgs = new CustomRoutedEventArgs<bool>(CloseBoardEvent, true);
            RaiseEvent(newEventArgs);
        }
        #endregion
        #region constructor
        /// <summary>
        /// Called by the host when the screen changes orientation or size. The new size must be
        /// stored before UpdateImageMask runs, because the next capture is sized from ScreenWidth
        /// and ScreenHeight and UpdateImageMask drops the cached snapshot so it is rebuilt.
        /// </summary>
        public void UpdateScreenOrientation(bool isH,double width,double height)
        {
            isScreenH = isH;
            ScreenWidth = width;
            ScreenHeight = height;
            UpdateImageMask();
            idToolsBar.UpdateScreenOrientation(true);
        }
        /// <summary>
        /// Frees the GDI bitmap handle that System.Drawing's GetHbitmap creates during a
        /// glass-board capture.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Type last passed to ChangeBoardStyle. It is -1 only until the constructor sets it.
        /// </summary>
        private int bgType = -1;
        /// <summary>
        /// Layer placed over the board while spotlight or cover is active, and null otherwise. It
        /// receives the mouse events that draw a selection.
        /// </summary>
        Canvas idMaskCanvas;
        //boundary trick
        double minX1, minY1, maxX2, maxY2;
        /// <summary>
        /// Press position of the current drag. It is compared with currentPoint, the latest move
        /// position, to decide between ellipse and rectangle.
        /// </summary>
        private Point orignalPoint = new Point();
        private Point currentPoint = new Point();
        /// <summary>
        /// Smallest selection width and height that produce a spotlight or cover shape. A smaller
        /// drag leaves no shape.
        /// </summary>
        private double minW = 108;
        private double minH = 108;
        /// <summary>
        /// Radius of the start ring drawn at the press point. It is also the distance within which
        /// the drag's end counts as returning to the start.
        /// </summary>
        private double hitAreaRadius = 30;
        /// <summary>
        /// True when the primary screen is at least as wide as it is tall.
        /// </summary>
        private bool isScreenH = true;
        /// <summary>
        /// Orientation at the time of the last glass-board capture. CheckImageSource compares it
        /// with isScreenH to discard a capture taken in the other orientation.
        /// </summary>
        private bool isCaptureH = true;
        /// <summary>
        /// Image holding the board snapshot under the spotlight; its OpacityMask reveals only the
        /// selected shape. It is reused between selections until a tool change, a rotation or an
        /// orientation mismatch clears it.
        /// </summary>
        Image img;  
        private bool isMouseDown = false;
        /// <summary>
        /// Tells FinishDrawLine which result to build when the mouse is released.
        /// </summary>
        private int overlayTool = 0;
        /// <summary>
        /// Shape of the current spotlight, set by DrawMaskArea. The mask, magnifier and fill
        /// helpers read it to decide between a rectangle and an ellipse.
        /// </summary>
        private bool isRect = false;
        /// <summary>
        /// Cached board capture. Null makes GetScreenSnapshot render or capture again.
        /// </summary>
        ImageSource snapshotSource;
        /// <summary>
        /// Magnifier factor, moved in whole steps between 1 and 5. At 1 the spotlight shape stays
        /// transparent.
        /// </summary>
        private double zoom = 1D;
        /// <summary>
        /// Container for the current spotlight or cover shape on the mask canvas. Its control
        /// template comes from resources.
        /// </summary>
        ContentControl objectHandler;
        /// <summary>
        /// Last undo and redo availability reported by the ink canvas. Spotlight and cover switch
        /// those buttons off, and these fields let pen and eraser restore them.
        /// </summary>
        bool isUndo = false;
        bool isRedo = false;
        /// <summary>
        /// Device transform read in Loaded. GetScreenSnapshot multiplies the screen size by M11 and
        /// M22 to get pixels, so at a scale of 1.5 a width of 1280 becomes 1920 pixels.
        /// </summary>
        Matrix matrix;
        /// <summary>
        /// Primary screen size, taken from SystemParameters or passed in by the host through
        /// UpdateScreenOrientation.
        /// </summary>
        private double ScreenWidth;
        private double ScreenHeight;
        /// <summary>
        /// Shapes created once and moved into each new objectHandler, so their stroke settings and
        /// fill carry over between selections.
        /// </summary>
        private Ellipse ellipseArea;
        private Rectangle rectangleArea;
        /// <summary>
        /// Dashed path that traces the current drag. It is null when no drag is in progress.
        /// </summary>
        private Path _selectPath;
        /// <summary>
        /// Screen orientation is read before the background is styled. A blackboard type also gets
        /// its own default pen color from the toolbar.
        /// </summary>
        public Blackboard(int nType)
        {
            InitializeComponent();
            CheckScreenOrientation();
            if(nType == EMarkerControl.Type_BlackBoard)
            {
                idToolsBar.SetPenDefaultColor(1);
            }
            ChangeBoardStyle(nType);
        }
        /// <summary>
        /// Equal width and height count as landscape, since only width &lt; height switches
        /// isScreenH off.
        /// </summary>
        private void CheckScreenOrientation()
        {
            double width = SystemParameters.PrimaryScreenWidth;
            double height = SystemParameters.PrimaryScreenHeight;
            if (width < height)
            {
                isScreenH = false;
            }
            else
            {
                isScreenH = true;
            }
            ScreenWidth = width;
            ScreenHeight = height;
        }
        #endregion
        /// <summary>
        /// Returns the type last applied by ChangeBoardStyle.
        /// </summary>
        public int GetBoardBGType()
        {
            return bgType;
        }
        /// <summary>
        /// The if-chain first picks either a color or a packaged image for the type. Then nType
        /// &lt; 3 decides which layer receives it: solid types tint idBorderContent and clear
        /// idBackGround. Image types put the image brush on idBackGround over a white
        /// idBorderContent. An unmatched type takes the last image when it is 3 or more, and the
        /// initial color when it is below 3.
        /// </summary>
        public int ChangeBoardStyle(int nType)
        {
            bgType = nType;
            Color colorbg = Color.FromArgb(255, 0, 73, 0);
            ImageBrush ibrush = new ImageBrush();
            if (nType == EMarkerControl.Type_BlackBoard)
            {
                colorbg = Color.FromArgb(255, 0, 73, 0);
            }
            else if (nType == EMarkerControl.Type_GlassBoard)
            {
                colorbg = Color.FromArgb(20, 175, 213, 188);
            }
            else if (nType == EMarkerControl.Type_WhiteBoard)
            {
                colorbg = Colors.White;
            }
            else if (nType == EMarkerControl.Type_Matts)
            {
                ibrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emarker_bg_tianzige.png"));

            }
            else if (nType == EMarkerControl.Type_Abc)
            {
                ibrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emarker_bg_english.png"));
            }
            else if (nType == EMarkerControl.Type_123)
            {
                ibrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emarker_bg_math.png"));
            }
            else
            {
                ibrush.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/IxvoZo;component/Assets/emarker_bg_jgg.png"));
            }
            // The cut-off is the numeric type value, so the order of the EMarkerControl constants
            // decides which types count as solid.
            if (nType < 3)
            {
                idBackGround.Background = null;
                idBorderContent.Background = new SolidColorBrush(colorbg);
            }
            else
            {
                idBorderContent.Background = new SolidColorBrush(Colors.White);
                idBackGround.Background = ibrush;
            }
            
            return bgType;
        }
        #region toolbar event handler
        /// <summary>
        /// Shows or hides the toolbar and the close button together. It always returns true.
        /// </summary>
        public bool SetToolsBarVisible(bool value)
        {
            if (value)
            {
                idToolsBar.Visibility = Visibility.Visible;
                btnCloseBoard.Visibility = Visibility.Visible;
            }
            else
            {
                idToolsBar.Visibility = Visibility.Collapsed;
                btnCloseBoard.Visibility = Visibility.Collapsed;
            }
            return true;
        }
        /// <summary>
        /// When disabling, the toolbar is also switched back to pen, so a cover or spotlight tool
        /// that can no longer be used does not stay selected.
        /// </summary>
        public void SetButtonEnable(bool value)
        {
            idToolsBar.SetCoverEnabled(value);
            idToolsBar.SetSpotlightEnabled(value);
            if (!value)
            {
                idToolsBar.SetToolBarPenSelect();
            }
        }
        /// <summary>
        /// The event payload is cast to ToolParams before it is dispatched.
        /// </summary>
        private void CToolsBar_ToolParamsChanged(object sender, CustomRoutedEventArgs<ToolPenInfo> e)
        {
            CheckSelectedTool((ToolParams)e.param);
        }

        private void CToolsBar_ClearAll(object sender, CustomRoutedEventArgs<ToolPenInfo> e)
        {
        }



        /// <summary>
        /// Central dispatch for toolbar changes. Every change first removes any overlay and its
        /// snapshot image. Undo and redo only forward to the ink canvas. Spotlight and cover
        /// disable undo, redo and clear-all, then build a fresh mask layer.
        /// </summary>
        private void CheckSelectedTool(ToolParams toolParam)
        {
            // Removing the layer here sets idMaskCanvas to null, so the AddCanvasLayer calls below
            // always create a new layer instead of toggling an existing one off.
            RemoveAllObject();
            // overlayTool is 0 for no overlay, 1 for spotlight and 2 for cover. Only the two
            // overlay tools set it again below.
            overlayTool = 0;
            switch (toolParam.selectTool)
            {
                case ToolBarState.UNDO:
                    UndoAction();
                    break;
                case ToolBarState.REDO:
                    RedoAction();
                    break;
                case ToolBarState.PEN:
                case ToolBarState.ERASER:
                    // The cached snapshot is dropped so a later spotlight shows the ink drawn
                    // since. Undo and redo are restored from the stored isUndo and isRedo.
                    idInkCanvas.SetInkStyle(toolParam);
                    img = null;
                    snapshotSource = null;
                    ResetUnRedoStatus(true);
                    break;
                case ToolBarState.CLEARALL:
                    // The snapshot is discarded because it would still show the ink that was just
                    // cleared.
                    idInkCanvas.ClearAll();
                    snapshotSource = null;
                    break;
                case ToolBarState.SPOTLIGHT:
                    overlayTool = 1;
                    // Closes any open toolbar popup before the overlay layer covers the board.
                    idToolsBar.removePopWin();
                    ResetUnRedoStatus(false);
                    snapshotSource = null;
                    AddCanvasLayer();

                    break;
                case ToolBarState.COVERBOARD:
                    overlayTool = 2;
                    idToolsBar.removePopWin();
                    ResetUnRedoStatus(false);
                    snapshotSource = null;
                    AddCanvasLayer();
                    break;
                default:break;
            }
        }

        #endregion
        /// <summary>
        /// Called at the start of every tool change. It drops the spotlight image and tears down
        /// the mask layer along with its mouse handlers.
        /// </summary>
        private void RemoveAllObject()
        {
            img = null;
            RemoveCoverboardLayer();
        }
        private void AddCanvasLayer()
        {
            AddCoverBoardLayer();
        }
        #region export&import
        //export
        private RenderTargetBitmap GetControl2Bitmap(UIElement source, ImageBrush background = null, double scale = 1, int quality = 1)
        {
            // Renders the element at its render size times scale, so a scale of 1 on a 1920 by
            // 1080 element gives a 1920 by 1080 bitmap. An optional background brush is drawn
            // first, and the element is then painted over it through a VisualBrush, so the
            // background shows through the element's transparent areas.
            var actualHeight = source.RenderSize.Height;
            var actualWidth = source.RenderSize.Width;
            var renderHeight = actualHeight * scale;
            var renderWidth = actualWidth * scale;

            RenderTargetBitmap renBitmap = new RenderTargetBitmap((int)renderWidth, (int)renderHeight, 0d, 0d, PixelFormats.Default);
            var sourceBrush = new VisualBrush(source);//As a original content.back together s content, overlay-able
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                // The background rectangle is sized from the stored screen size rather than the
                // element. In portrait it is a square of ScreenHeight per side, the same shape as
                // the portrait capture.
                if (background != null)
                {
                    if (isScreenH)
                    {
                        drawingContext.DrawRectangle(background, null, new Rect(0, 0, (int)ScreenWidth, (int)ScreenHeight));
                    }
                    else
                    {
                        drawingContext.DrawRectangle(background, null, new Rect(0, 0, (int)ScreenHeight, (int)ScreenHeight));
                    }
                }
                
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(0, 0, actualWidth, actualHeight));
            }
            
            // Rendering happens after the using block has closed the DrawingContext, since a
            // DrawingVisual's content is committed only when its context closes.
            renBitmap.Render(drawingVisual);  
 

            return renBitmap;
        }

        /// <summary>
        /// Shows or hides every open window of the application, together with the toolbar and close
        /// button.
        /// </summary>
        private void ShowAllWindows(bool value)
        {
            if (value)
            {
                SetToolsBarVisible(true);
                for (int i = 0; i < Application.Current.Windows.Count; i++) 
                {  
                    Application.Current.Windows[i].Show();  
                }
            }
            else
            {
                SetToolsBarVisible(false);
                for (int i = 0; i < Application.Current.Windows.Count; i++) 
                {  
                    Application.Current.Windows[i].Hide();  
                }
            }
        }

        /// <summary>
        /// Encodes the source as a single-frame JPEG and writes it to fileName, overwriting any
        /// existing file. A relative name resolves against the current directory.
        /// </summary>
        private void SaveImagetoPath(BitmapSource source,string fileName = "test.jpg") 
        {
            //获取Bitmap   
            JpegBitmapEncoder jpgEncoder = new JpegBitmapEncoder();
            jpgEncoder.Frames.Add(BitmapFrame.Create(source));

            //保存  
            
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create))
            {
                jpgEncoder.Save(fs);
            }
        }

        //import
        private ImageSource GetScreenSnapshot()
        {
            // The snapshot is built once and reused until a tool change, ClearAll, UpdateImageMask
            // or CheckImageSource sets it to null.
            if (snapshotSource == null)
            {
                // A glass board is translucent, so its snapshot has to include the desktop behind
                // it: the screen is captured and drawn under the board content. Other types render
                // the board alone.
                if(bgType == EMarkerControl.Type_GlassBoard)
                {
                    isCaptureH = isScreenH;
                    // Every window of the application, and the toolbar with its close button, is
                    // hidden so that the overlay does not appear in its own capture. It is shown
                    // again once the snapshot is built.
                    ShowAllWindows(false);
                    // The screen size is stored in device-independent units and converted to
                    // pixels with the device matrix; 1080 units at M22 = 1.25 gives 1350 pixel
                    // rows.
                    int width = (int)(ScreenWidth * matrix.M11);//截全屏
                    int height = (int)(ScreenHeight * matrix.M22);
                    // In portrait the capture is a square with the pixel height as both sides.
                    if (!isScreenH)
                    {
                        width = height;
                    }
                    System.Drawing.Bitmap BitMap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(BitMap))
                    {
                        // Copies the screen from its top-left corner, with the same size as the
                        // bitmap.
                        graphics.CopyFromScreen(0, 0, 0, 0, BitMap.Size);
                    }
                    IntPtr hbitmap = IntPtr.Zero;
                    
                    ImageBrush ibrush = new ImageBrush();
                    // The finally block deletes the handle and disposes the bitmap even if the
                    // conversion throws. If GetHbitmap itself failed, hbitmap is still IntPtr.Zero
                    // when DeleteObject runs.
                    try
                    {
                        hbitmap = BitMap.GetHbitmap();
                        System.Windows.Media.Imaging.BitmapSource croppedbitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        ibrush.ImageSource = croppedbitmap;
                    }
                    finally
                    {
                        DeleteObject(hbitmap);
                        BitMap.Dispose();
                    }

                    // In portrait the captured image is turned -90 degrees around (ScreenWidth/2,
                    // ScreenWidth/2). With a ScreenWidth of 1080 that centre is (540, 540).
                    if (!isScreenH)
                    {
                        RotateTransform rotat = new RotateTransform();
                        rotat.Angle = -90;
                        rotat.CenterX = ScreenWidth / 2;
                        rotat.CenterY = ScreenWidth / 2;
                        ibrush.Transform = rotat;
                    }
                    // The application windows are shown again only after the capture has been
                    // combined with the board into the cached bitmap.
                    snapshotSource = GetControl2Bitmap(idBorderContent, ibrush, 1, 1);
                    
                    ShowAllWindows(true);
                }
                else
                {
                    snapshotSource = GetControl2Bitmap(idBorderContent, null, 1, 1);
                }
            }

            return snapshotSource;
        }
        /// <summary>
        /// Only the glass board's snapshot depends on the screen behind it, so only that type
        /// discards a capture taken in the other orientation.
        /// </summary>
        private void CheckImageSource()
        {
            if(bgType == EMarkerControl.Type_GlassBoard && isScreenH != isCaptureH)
            {
                img = null;
                snapshotSource = null;
            }
        }
        /// <summary>
        /// The Image is created once from the current snapshot and reused. The Contains check keeps
        /// it from being added twice, since a WPF element can have only one parent.
        /// </summary>
        private void AddScreenSnapshot(Canvas container)
        {
            CheckImageSource();
            if (img == null)
            {
                img = new Image();
                img.Source = GetScreenSnapshot();
                img.Margin = new Thickness(0);
            }
            if (!container.Children.Contains(img))
            {
                container.Children.Add(img);
            }
        }
        /// <summary>
        /// Detaches the image but keeps the img reference, so it can be placed again without a new
        /// capture.
        /// </summary>
        private void RemoveScreenSnapshot(Canvas container)
        {
            if (img != null && container.Children.Contains(img))
            {
                container.Children.Remove(img);
            }
        }
        #endregion
        #region CoverBoard and Spotlight
        /// <summary>
        /// Builds the mask layer with an almost transparent brush at alpha 5. A non-null background
        /// makes the whole area take mouse input while staying barely visible. If a layer already
        /// exists, the call removes it instead, so calling it twice in a row toggles the layer.
        /// </summary>
        private void AddCoverBoardLayer()
        {
            if (idMaskCanvas == null)
            {
                idMaskCanvas = new Canvas();
                idMaskCanvas.Margin = new Thickness(0, 0, 0, 0);
                idMaskCanvas.Background = new SolidColorBrush(Color.FromArgb(5, 0, 0, 0));
                idMaskCanvas.VerticalAlignment = VerticalAlignment.Stretch;
                idMaskCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
                //event handler
                idMaskCanvas.MouseDown += idMaskCanvas_MouseDown;
                idMaskCanvas.MouseMove += idMaskCanvas_MouseMove;
                idMaskCanvas.MouseUp += idMaskCanvas_MouseUp;
                idMaskBoard.Children.Add(idMaskCanvas);

            }
            else
            {
                RemoveCoverboardLayer();
            }
        }

        /// <summary>
        /// The snapshot image is detached first so it can be added to another layer later. Then the
        /// children are cleared, the layer is removed from idMaskBoard, the handlers are unhooked
        /// and the field is set to null, so the next AddCoverBoardLayer builds a new layer.
        /// </summary>
        private void RemoveCoverboardLayer()
        {
            if (idMaskCanvas != null)
            {
                RemoveScreenSnapshot(idMaskCanvas);//for spotlight
                idMaskCanvas.Children.Clear();
                if (idMaskBoard.Children.Contains(idMaskCanvas))
                {
                    idMaskBoard.Children.Remove(idMaskCanvas);
                }
                idMaskCanvas.MouseUp -= idMaskCanvas_MouseUp;
                idMaskCanvas.MouseMove -= idMaskCanvas_MouseMove;
                idMaskCanvas.MouseDown -= idMaskCanvas_MouseDown;
                idMaskCanvas = null;
            }
        }

        /// <summary>
        /// Releases the capture taken on mouse down. A shape is built only if a press on this layer
        /// started the drag.
        /// </summary>
        private void idMaskCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).ReleaseMouseCapture();
            if (isMouseDown)
            {
                FinishDrawLine();
            }
        }

        
        /// <summary>
        /// Clears the dashed path and the start ring, then builds the result for overlayTool.
        /// Spotlight adds the snapshot, darkens the layer to alpha 120 and cuts out the shape.
        /// Cover restores the alpha-5 background and draws an opaque panel. Any other value removes
        /// the layer. Each release replaces the previous shape, because all children are cleared
        /// first.
        /// </summary>
        private void FinishDrawLine()// for spotlight which draw the area again
        {
            isMouseDown = false;
            _selectPath = null;
            idMaskCanvas.Children.Clear();
            switch (overlayTool)
            {
                case 1://add screen shot
                    AddScreenSnapshot(idMaskCanvas);
                    idMaskCanvas.Background = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0));
                    DrawMaskArea();
                    break;
                case 2://add background
                    idMaskCanvas.Background = new SolidColorBrush(Color.FromArgb(5, 0, 0, 0));
                    DrawCoverboard();
                    break;
                default:
                    RemoveCoverboardLayer();
                    break;
            }
        }

        /// <summary>
        /// Positions are taken relative to this control, not the mask layer. A point with negative
        /// X is ignored. Each accepted point widens the bounding box and adds a segment to the
        /// dashed path.
        /// </summary>
        private void idMaskCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            
            if (!isMouseDown)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                currentPoint = e.GetPosition(this);
                if (currentPoint.X < 0)
                {
                    return;
                }
                CheckPoint(currentPoint);
                UpdatePathTrack(_selectPath, currentPoint);
            }
        }

        /// <summary>
        /// Capturing the mouse keeps move and up events coming even if the pointer leaves the
        /// layer. ReadyForDrawLine clears the previous shape and mask before the new drag starts,
        /// and the bounding box starts as a zero-size box at the press point.
        /// </summary>
        private void idMaskCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as FrameworkElement).CaptureMouse();
            ReadyForDrawLine();
           
            if (e.ButtonState == MouseButtonState.Pressed)  
            {  
                isMouseDown = true;

                orignalPoint = e.GetPosition(this);
                currentPoint = e.GetPosition(this);
                minX1 = currentPoint.X;  
                minY1 = currentPoint.Y;
                maxX2 = currentPoint.X;  
                maxY2 = currentPoint.Y;  

                // The ring is added before the path, so the dashed trace is drawn on top of it.
                idMaskCanvas.Children.Add(InitializeTrackStartArea(orignalPoint));
                _selectPath = InitializeTrackStartPoint(orignalPoint);
                idMaskCanvas.Children.Add(_selectPath);

            }
        }

        /// <summary>
        /// Resets the magnifier to 1, clears the previous shape, removes the image's mask and
        /// restores the light alpha-5 background for the new drag.
        /// </summary>
        private void ReadyForDrawLine()
        {
            isMouseDown = false;
            zoom = 1;
            idMaskCanvas.Children.Clear();
            if (img != null)
            {
                img.OpacityMask = null;
            }
            idMaskCanvas.Background = new SolidColorBrush(Color.FromArgb(5, 0, 0, 0));
        }
        /// <summary>
        /// The bounding box of the drag becomes the spotlight area. If either side is under 108,
        /// the method returns before any shape or mask is set.
        /// </summary>
        private void DrawMaskArea()
        {
            double left = minX1;
            double top = minY1;
            double width = Math.Abs(maxX2 - minX1);
            double height = Math.Abs(maxY2 - minY1);
            if (width < minW || height < minH)
            {
                return;
            }
            // A drag that ends within 30 units of its start gives an ellipse; otherwise it gives a
            // rectangle. For example, a start of (100,100) and an end of (110,120) are about 22.4
            // apart, so the result is an ellipse.
            if (CheckDrawLineisCircle())
            {
                isRect = false;
            }
            else
            {
                isRect = true;
            }
            
            // The shape is reused across selections, so it is released from the previous handler
            // first; an element can be the content of only one control.
            if (objectHandler != null)
            {
                objectHandler.Content = null;
            }
            objectHandler = new ContentControl();
            objectHandler.Width = width;
            objectHandler.Height = height;
            Canvas.SetLeft(objectHandler, minX1);
            Canvas.SetTop(objectHandler, minY1);
            // The template is looked up in resources, and TryFindResource yields null when the key
            // is absent.
            objectHandler.Template = (ControlTemplate)TryFindResource("SpotlightItemTemplate");
            objectHandler.MinHeight = minW;
            objectHandler.MinWidth = minH;
            objectHandler.Background = new SolidColorBrush(Colors.YellowGreen);
            //event handler
            objectHandler.MouseMove += objectHandler_MouseMove;

            if (isRect)
            {
                if (rectangleArea == null)
                {
                    rectangleArea = new Rectangle();
                }
                rectangleArea.Margin = new Thickness(0, 0, 0, 0);
                rectangleArea.IsHitTestVisible = false;
                rectangleArea.Stroke = new SolidColorBrush(Color.FromArgb(255, 161, 126, 255));  
                rectangleArea.StrokeThickness = 2;
                rectangleArea.Fill = new SolidColorBrush(Colors.Transparent);
                if (objectHandler.Content != rectangleArea)
                {
                    objectHandler.Content = rectangleArea;
                }
            }
            else
            {
                if (ellipseArea == null)
                {
                    ellipseArea = new Ellipse();
                }
                ellipseArea.Margin = new Thickness(0, 0, 0, 0);
                ellipseArea.IsHitTestVisible = false;
                ellipseArea.Stroke = new SolidColorBrush(Color.FromArgb(255, 161, 126, 255));
                ellipseArea.StrokeThickness = 2;
                ellipseArea.Fill = new SolidColorBrush(Colors.Transparent);
                if (objectHandler.Content != ellipseArea)
                {
                    objectHandler.Content = ellipseArea;
                }
            }
            idMaskCanvas.Children.Add(objectHandler);

            // Applies the mask and magnifier once at the initial box.
            setImagMask(left, top, width, height, isRect);
        }
        /// <summary>
        /// Reads the handler's current canvas position and actual size, then rebuilds the mask and
        /// magnifier from them.
        /// </summary>
        private void objectHandler_MouseMove(object sender, MouseEventArgs e)
        {
            double left = Canvas.GetLeft(sender as ContentControl);
            double top = Canvas.GetTop(sender as ContentControl);
            double width = (sender as ContentControl).ActualWidth;
            double height = (sender as ContentControl).ActualHeight;


            setImagMask(left, top, width, height, isRect);
        }

        /// <summary>
        /// Resets the magnifier and clears any shape and darkening. It also drops the cached
        /// snapshot and image so the next spotlight captures again. The mask layer itself stays in
        /// place.
        /// </summary>
        private void UpdateImageMask()
        {
            zoom = 1;
            if (idMaskCanvas != null)
            {
                idMaskCanvas.Children.Clear();
                idMaskCanvas.Background = new SolidColorBrush(Color.FromArgb(5, 0, 0, 0));
            }
            snapshotSource = null;
            if (img != null)
            {
                img.OpacityMask = null;
                img = null;
            }
        }
        /// <summary>
        /// Builds a black rectangle or ellipse as a DrawingBrush and sets it as the snapshot
        /// image's OpacityMask, so the image shows through only where the shape is. For an ellipse
        /// with left 100, top 50, width 200 and height 120, the centre is (200, 110) and the radii
        /// are 100 and 60.
        /// </summary>
        private void setImagMask(double left, double top, double width, double height, bool isrect)
        {
            GeometryDrawing geomtryDrawing = null;
            if (isrect)
            {
                var start = new Point(left, top);
                var end = new Point(left + width, top + height);
                var rg = new RectangleGeometry(new Rect(start, end));
                geomtryDrawing = new GeometryDrawing(Brushes.Black, null, rg);
            }
            else
            {
                var center = new Point(left + width / 2, top + height / 2);
                var eg = new EllipseGeometry(center, width / 2, height / 2);
                geomtryDrawing = new GeometryDrawing(Brushes.Black, null, eg);
            }
            var drawingBrush = new DrawingBrush()
            {
                Drawing = geomtryDrawing,
                Stretch = Stretch.None,
                ViewboxUnits = BrushMappingMode.Absolute,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Top
            };
            if (img != null)
            {
                img.OpacityMask = drawingBrush;
            }

            // The magnifier is refreshed after the mask. It does nothing while zoom is 1.
            setMagnifier(left,top,width,height,isrect);
        }


        /// <summary>
        /// The cover is an opaque light-grey bordered panel placed over the bounding box.
        /// CheckPoint keeps each maximum at or above its minimum, so width and height are never
        /// negative.
        /// </summary>
        private void DrawCoverboard()
        {
            double width = maxX2 - minX1;
            double height = maxY2 - minY1;
            if (width < minW || height < minH)
            {
                return;
            }

            objectHandler = new ContentControl();  
            objectHandler.Width = width;  
            objectHandler.Height = height;  
            Canvas.SetLeft(objectHandler, minX1);  
            Canvas.SetTop(objectHandler, minY1);  
            objectHandler.Template = (ControlTemplate)TryFindResource("DesignerItemTemplate");
            objectHandler.MinHeight = minW;
            objectHandler.MinWidth = minH;
            objectHandler.Background = new SolidColorBrush(Colors.Red);
            
            idMaskCanvas.Children.Add(objectHandler);

            Border rect = new Border();  
            rect.Background = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));  
            rect.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 119, 119, 119));
            rect.BorderThickness = new Thickness(2);  
            rect.VerticalAlignment = VerticalAlignment.Stretch;  
            rect.HorizontalAlignment = HorizontalAlignment.Stretch;  
            rect.Margin = new Thickness(0);  
            rect.IsHitTestVisible = false;  
            rect.MinHeight = 100;  
            rect.MinWidth = 100;
            objectHandler.Content = rect;
        }

        /// <summary>
        /// Straight-line distance between the press point and the last move point, compared with
        /// hitAreaRadius.
        /// </summary>
        private bool CheckDrawLineisCircle()
        {
            double distance = Math.Sqrt(Math.Pow(Math.Abs(orignalPoint.X - currentPoint.X), 2) + Math.Pow(Math.Abs(orignalPoint.Y - currentPoint.Y), 2));
            if (distance < hitAreaRadius)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Grows the box to include pos on each axis. Because minimum and maximum start equal and
        /// only spread apart, a point can lower the minimum or raise the maximum on an axis, never
        /// both. With X spanning 100 to 200, a point at X = 50 moves minX1 to 50.
        /// </summary>
        private void CheckPoint(Point pos)
        {
            if (minX1 > pos.X)
            {
                minX1 = pos.X;
            }
            else if (maxX2 < pos.X)
            {
                maxX2 = pos.X;
            }

            if (minY1 > pos.Y)
            {
                minY1 = pos.Y;
            }
            else if (maxY2 < pos.Y)
            {
                maxY2 = pos.Y;
            }
        }
        #endregion
        #region animate
        /// <summary>
        /// Resets the toolbar and reads the device transform, which the capture and the toolbar
        /// both use. Then the control slides down from one screen height above to its place over
        /// 0.2 seconds. A new TranslateTransform replaces RenderTransform so the animation has a
        /// fresh target.
        /// </summary>
        private void idBlackboard_Loaded(object sender, RoutedEventArgs e)
        {
            idToolsBar.reSetToolBarDefault();
            //entering animation///
            matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;

            idToolsBar.SetScreenMatrix(matrix);

            Storyboard myStoryboard = new Storyboard();

            this.RenderTransform = new TranslateTransform();
            DependencyProperty[] propertyChainMoveY = new DependencyProperty[]
            {
                    UIElement.RenderTransformProperty,
                    TranslateTransform.YProperty
            };

            DoubleAnimation myTransEntering = new DoubleAnimation();
            myTransEntering.From = 0 - SystemParameters.PrimaryScreenHeight;
            myTransEntering.To = 0;
            myTransEntering.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            Storyboard.SetTarget(myTransEntering, this);
            // "(0).(1)" indexes the property chain: first RenderTransform, then the Y of that
            // TranslateTransform.
            Storyboard.SetTargetProperty(myTransEntering, new PropertyPath("(0).(1)", propertyChainMoveY));

            // Add animation to the storyboard  
            myStoryboard.Completed += new EventHandler(myStoryboard_Completed);
            myStoryboard.Children.Add(myTransEntering);


            myStoryboard.Begin(this);
        }

        /// <summary>
        /// The close button appears only once the board has fully slid in, and IsReady(true) is
        /// raised at the same point.
        /// </summary>
        private void myStoryboard_Completed(object sender, EventArgs e)
        {
            btnCloseBoard.Visibility = Visibility.Visible;
            OnIsReady(true);
        }

        private void idBlackboard_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Mirrors the entering animation, moving the control up by one screen height over 0.2
        /// seconds. Its completion raises IsReady(false) and then CloseBoard.
        /// </summary>
        private void CloseBoardAnimation()
        {
            Storyboard myStoryboard = new Storyboard();

            this.RenderTransform = new TranslateTransform();
            DependencyProperty[] propertyChainMoveY = new DependencyProperty[]
            {
                    UIElement.RenderTransformProperty,
                    TranslateTransform.YProperty
            };

            DoubleAnimation myTransLeaving = new DoubleAnimation();
            myTransLeaving.From = 0;
            myTransLeaving.To = 0 - SystemParameters.PrimaryScreenHeight;
            myTransLeaving.Duration = new Duration(TimeSpan.FromSeconds(0.2));
            Storyboard.SetTarget(myTransLeaving, this);
            Storyboard.SetTargetProperty(myTransLeaving, new PropertyPath("(0).(1)", propertyChainMoveY));

            // Add animation to the storyboard  
            myStoryboard.Completed += new EventHandler(CloseStoryboard_Completed);
            myStoryboard.Children.Add(myTransLeaving);


            myStoryboard.Begin(this);
        }

        private void CloseStoryboard_Completed(object sender, EventArgs e)
        {
            OnIsReady(false);
            OnCloseBoard();
        }
        #endregion
        #region magnifier
        /// <summary>
        /// Only above zoom 1, the shape is filled with a VisualBrush of the snapshot image. The
        /// brush's viewbox is the shape's size divided by zoom, centred on the shape's centre, so
        /// the shape shows its own middle enlarged. A 300 by 200 shape at (100,100) with zoom 2
        /// views 150 by 100 starting at (175,150).
        /// </summary>
        private void setMagnifier(double left, double top, double width, double height, bool isrect)
        {
            if (zoom > 1)
            {
                var brush = new VisualBrush();
                brush.ViewboxUnits = BrushMappingMode.Absolute; // view port in absolute coordinates (value equal to rect Width and Height)
                brush.Viewbox = new Rect(0, 0, width / zoom, height / zoom);
                brush.ViewportUnits = BrushMappingMode.RelativeToBoundingBox; // view port in relative coordinates (value between 0 and 1)
                brush.Viewport   = new Rect(0, 0, 1, 1); // same as default values
                brush.Visual = img;
                setShapeFill(brush);

                // Rect is a value type, so the viewbox is edited on a copy and assigned back.
                var r = brush.Viewbox;
                var subW = r.Width / 2;
                var subH = r.Height / 2;
                r.X = left + width / 2 - subW;
                r.Y = top + height / 2 - subH;
                brush.Viewbox = r;
            }
        }
        /// <summary>
        /// Puts the brush on whichever shape the handler holds, chosen by isRect. The as-cast gives
        /// null if the content is the other shape type.
        /// </summary>
        private void setShapeFill(Brush brush)
        {
            if (isRect)
            {
                var rect = objectHandler.Content as Rectangle;
                rect.Fill = brush;
            }
            else
            {
                var ellipse = objectHandler.Content as Ellipse;
                ellipse.Fill = brush;
            }
        }
        #region event handler
        /// <summary>
        /// Raises zoom by one, up to 5, and magnifies using the handler's current position and
        /// size. An objectHandler must already exist.
        /// </summary>
        private void btnZoom_Click(object sender, RoutedEventArgs e)
        {
            if (zoom < 5)
            {
                zoom += 1;

                var left = Canvas.GetLeft(objectHandler);
                var top = Canvas.GetTop(objectHandler);
                var width = objectHandler.ActualWidth;
                var height = objectHandler.ActualHeight;

                setMagnifier(left, top, width, height, isRect);
            }

        }

        /// <summary>
        /// Dropping back to 1 sets a transparent fill instead, because setMagnifier does nothing at
        /// zoom 1.
        /// </summary>
        private void btnNarrow_Click(object sender, RoutedEventArgs e)
        {
            if (zoom > 1)
            {
                zoom -= 1;
                if (((int)zoom) == 1)
                {
                    setShapeFill(new SolidColorBrush(Colors.Transparent));
                }
                else
                {
                    var left = Canvas.GetLeft(objectHandler);
                    var top = Canvas.GetTop(objectHandler);
                    var width = objectHandler.ActualWidth;
                    var height = objectHandler.ActualHeight;

                    setMagnifier(left, top, width, height, isRect);
                }

            }
        }
        #endregion
        #endregion
        #region undo&redo
        /// <summary>
        /// True restores the stored undo and redo availability and enables clear-all. False
        /// disables all three while an overlay is active.
        /// </summary>
        private void ResetUnRedoStatus(bool value)
        {
            if (value)
            {
                idToolsBar.setRedoEnabled(isRedo);
                idToolsBar.setUndoEnabled(isUndo);
                idToolsBar.setClearAllEnabled(true);
            }
            else
            {
                idToolsBar.setRedoEnabled(false);
                idToolsBar.setUndoEnabled(false);
                idToolsBar.setClearAllEnabled(false);
            }
        }
        private void RedoAction()
        {
            idInkCanvas.Redo();
        }

        private void UndoAction()
        {
            idInkCanvas.Undo();
        }

        /// <summary>
        /// The ink canvas reports whether redo is possible. The value is stored so
        /// ResetUnRedoStatus(true) can restore it after an overlay.
        /// </summary>
        private void idInkCanvas_RedoStatus(object sender, CustomRoutedEventArgs<bool> e)
        {
            isRedo = (bool)e.param;
            idToolsBar.setRedoEnabled((bool)e.param);
        }

        /// <summary>
        /// Same as the redo handler, but for undo availability.
        /// </summary>
        private void idInkCanvas_UndoStatus(object sender, CustomRoutedEventArgs<bool> e)
        {
            isUndo = (bool)e.param;
            idToolsBar.setUndoEnabled((bool)e.param);
        }
        #endregion
        #region other event
        /// <summary>
        /// Only starts the leaving animation; the close events follow when it completes.
        /// </summary>
        private void btnCloseBoard_Click(object sender, RoutedEventArgs e)
        {
            CloseBoardAnimation();
        }
        #endregion
        #region add shape 
        /// <summary>
        /// Solid green ring centred on the press point with radius hitAreaRadius. It marks the zone
        /// where releasing the mouse produces an ellipse.
        /// </summary>
        private Path InitializeTrackStartArea(Point start)  
        {  
            EllipseGeometry path = new EllipseGeometry();  
            path.Center = start;  
            path.RadiusX = hitAreaRadius;  
            path.RadiusY = hitAreaRadius;  
            Path p = new Path();  
            p.StrokeLineJoin = PenLineJoin.Bevel;
            p.Stroke = new SolidColorBrush(Color.FromArgb(255, 30, 142, 8));  
            p.StrokeThickness = 3;  
            p.Data = path;  
            return p;  
        }

        /// <summary>
        /// Dashed green path that starts at the press point with an empty figure. The dash pattern
        /// of 2 and 4 is measured in multiples of the stroke thickness.
        /// </summary>
        private Path InitializeTrackStartPoint(Point start)
        {
            PathGeometry path = new PathGeometry();  
            path.FillRule = FillRule.Nonzero;  
            PathFigure pathStart = new PathFigure();  
            pathStart.StartPoint = start;  
            path.Figures.Add(pathStart);  
            Path p = new Path();  
            p.StrokeLineJoin = PenLineJoin.Bevel;  
            p.Stroke = new SolidColorBrush(Color.FromArgb(255, 30, 142, 8));  
            p.StrokeDashArray.Add(2); 
            p.StrokeDashArray.Add(4); 
            p.StrokeThickness = 3;  
            p.Data = path;  
            return p;
        }

        /// <summary>
        /// Appends a straight segment to the first figure, which exists only if the path came from
        /// InitializeTrackStartPoint.
        /// </summary>
        private void UpdatePathTrack(Path path, Point point)  
        {  
            LineSegment seg = new LineSegment(); 
            seg.Point = point;  
            (path.Data as PathGeometry).Figures[0].Segments.Add(seg); 
        }
        #endregion

    }
}

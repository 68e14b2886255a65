/*
 * Draws a score as a row-wrapped strip of icons (diamond, golden, sun, moon, star, in that order)
 * into one DrawingVisual built when the element is created. The element shows that visual as its
 * only child through the WPF visual-child overrides, so the picture is fixed once constructed.
 */
using System;
using System.Windows;
using System.Windows.Media;

using System.Windows.Media.Imaging;

namespace LanvaTo.Controls
{
    /// <summary>
    /// 积分控件.
    /// </summary>
    public class StarItem : FrameworkElement
    {
        /// <summary>
        /// Holds the single DrawingVisual; passing this to the collection makes it the visual
        /// parent of what is added.
        /// </summary>
        VisualCollection _children;

        public StarItem(int diamond, int golden, int sun, int moon, int star)
        {
            _children = new VisualCollection(this);

            // The counts are drawn once here, so showing a different score needs a new StarItem.
            _children.Add(CreateDrawingVisual(diamond, golden, sun, moon, star));
        }

        /// <summary>
        /// WPF reads this count and GetVisualChild to walk and render the element's visual tree;
        /// here the count is one.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new ArgumentOutOfRangeException();
            }

            return _children[index];
        }

        /// <summary>
        /// Draws each icon left to right at its pixel size, moving nX by the icon width after each
        /// draw.
        /// </summary>
        private DrawingVisual CreateDrawingVisual(int nDiamond, int nGolden, int nSun, int nMoon, int nStar)
        {
            BitmapImage iconDiamond = new BitmapImage(new Uri("pack://application:,,,./Assets/icon_di.png"));
            BitmapImage iconGolden = new BitmapImage(new Uri("pack://application:,,,./Assets/icon_go.png"));
            BitmapImage iconSunShine = new BitmapImage(new Uri("pack://application:,,,./Assets/icon_sun.png"));
            BitmapImage iconMoon = new BitmapImage(new Uri("pack://application:,,,./Assets/icon_moon.png"));
            BitmapImage iconStar = new BitmapImage(new Uri("pack://application:,,,./Assets/icon_star.png"));

            // Create an instance of a DrawingVisual.
            DrawingVisual drawingVisual = new DrawingVisual();

            // Retrieve the DrawingContext from the DrawingVisual.
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            // nX and nY are the next draw position, and nCount counts the icons placed on the
            // current row.
            int nX = 0, nY = 0, nCount = 0;
            // The diamond and golden loops never start a new row, but they still raise nCount,
            // which shortens the first row of the later loops.
            for (int i = 0; i < nDiamond; i++)
            {
                nCount++;
                drawingContext.DrawImage(iconDiamond, new Rect(nX, nY, iconDiamond.PixelWidth, iconDiamond.PixelHeight));
                nX += iconDiamond.PixelWidth;
            }

            for (int i = 0; i < nGolden; i++)
            {
                nCount++;
                drawingContext.DrawImage(iconGolden, new Rect(nX, nY, iconGolden.PixelWidth, iconGolden.PixelHeight));
                nX += iconGolden.PixelWidth;
            }

            for (int i = 0; i < nSun; i++)
            {
                nCount++;
                drawingContext.DrawImage(iconSunShine, new Rect(nX, nY, iconSunShine.PixelWidth, iconSunShine.PixelHeight));
                nX += iconSunShine.PixelWidth;

                // With 2 diamonds, 3 golden and 7 suns, nCount is 5 before this loop, so the 5th
                // sun brings it to 10 and the last 2 suns start a new row at x = 0.
                if (nCount >= 10)
                {
                    nCount = 0;
                    nX = 0;
                    nY += iconSunShine.PixelHeight;
                }
            }

            for (int i = 0; i < nMoon; i++)
            {
                nCount++;
                drawingContext.DrawImage(iconMoon, new Rect(nX, nY, iconMoon.PixelWidth, iconMoon.PixelHeight));
                nX += iconMoon.PixelWidth;

                if (nCount >= 10)
                {
                    nCount = 0;
                    nX = 0;
                    nY += iconSunShine.PixelHeight;
                }
            }

            for (int i = 0; i < nStar; i++)
            {
                nCount++;
                drawingContext.DrawImage(iconStar, new Rect(nX, nY, iconStar.PixelWidth, iconStar.PixelHeight));
                nX += iconStar.PixelWidth;

                if (nCount >= 10)
                {
                    nCount = 0;
                    nX = 0;
                    nY += iconSunShine.PixelHeight;
                }
            }

            // Close the DrawingContext to persist changes to the DrawingVisual.
            drawingContext.Close();

            // The context was closed above, so the returned visual already holds all the drawing.
            return drawingVisual;
        }
    }
}

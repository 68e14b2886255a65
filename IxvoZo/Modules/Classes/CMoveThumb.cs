/*
 * Drags a canvas-positioned control by its thumb while keeping it within the primary screen. The
 * thumb's DataContext must be the Control to move. On each DragDelta the handler adds the drag
 * offset to the control's Canvas.Left and Canvas.Top, clamps the result against the screen size,
 * and writes both values back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxvoZo.Modules.Classes
{
    class CMoveThumb : Thumb
    {
        public CMoveThumb()
        {
            DragDelta += new DragDeltaEventHandler(this.CMoveThumb_DragDelta);
        }

        private void CMoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Anything other than a Control in DataContext makes the drag do nothing.
            Control designerItem = this.DataContext as Control;

            if (designerItem != null)
            {
                // Canvas.GetLeft and GetTop return NaN when unset, and NaN fails every comparison
                // below and is written back unchanged, so the item needs explicit Canvas
                // coordinates.
                double left = Canvas.GetLeft(designerItem);
                double top = Canvas.GetTop(designerItem);

                double change_left = left + e.HorizontalChange;
                double change_top = top + e.VerticalChange;

                double ScreenWidth = SystemParameters.PrimaryScreenWidth;
                double ScreenHeight = SystemParameters.PrimaryScreenHeight;

                // On a landscape primary screen, the horizontal bound uses the screen width and
                // the vertical bound uses the screen height. For example, on 1920x1080 a 200-wide
                // item at left 1700 dragged +100 gives 1800, which is above 1720, so left becomes
                // 1720.
                if (ScreenWidth > ScreenHeight)
                {
                    if ((left + e.HorizontalChange) < 0)
                    {
                        change_left = 0;
                    }
                    // This upper-bound check runs after the zero check, so an item wider than the
                    // screen ends up at a negative left rather than 0.
                    if ((left + e.HorizontalChange) > (ScreenWidth - designerItem.ActualWidth))
                    {
                        change_left = ScreenWidth - designerItem.ActualWidth;
                    }
                    if ((top + e.VerticalChange) < 0)
                    {
                        change_top = 0;
                    }
                    if ((top + e.VerticalChange) > (ScreenHeight - designerItem.ActualHeight))
                    {
                        change_top = ScreenHeight - designerItem.ActualHeight;
                    }
                }
                else
                {
                    // When the screen is not wider than tall, the screen height bounds the
                    // horizontal position and the screen width bounds the vertical one.
                    if ((left + e.HorizontalChange) < 0)
                    {
                        change_left = 0;
                    }
                    if ((left + e.HorizontalChange) > (ScreenHeight - designerItem.ActualWidth))
                    {
                        change_left = ScreenHeight - designerItem.ActualWidth;
                    }
                    if ((top + e.VerticalChange) < 0)
                    {
                        change_top = 0;
                    }
                    if ((top + e.VerticalChange) > (ScreenWidth - designerItem.ActualHeight))
                    {
                        change_top = ScreenWidth - designerItem.ActualHeight;
                    }
                }

                // Both coordinates are written on every delta, even when neither was clamped.
                Canvas.SetLeft(designerItem, change_left);
                Canvas.SetTop(designerItem, change_top);
            }
        }
    }
}

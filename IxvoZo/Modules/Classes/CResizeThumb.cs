/*
 * Resizes a canvas-positioned control from the edge or corner the thumb is aligned to. The thumb's
 * DataContext must be the Control. Its VerticalAlignment picks the top or bottom edge and its
 * HorizontalAlignment picks the left or right edge; any other alignment leaves that axis
 * untouched. Each delta is capped so the control does not shrink below MinHeight or MinWidth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IxvoZo.Modules.Classes
{
    class CResizeThumb : Thumb
    {
        public CResizeThumb()
        {
            DragDelta += new DragDeltaEventHandler(this.CResizeThumb_DragDelta);
        }

        private void CResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Control designerItem = this.DataContext as Control;

            if (designerItem != null)
            {
                double deltaVertical;
                double deltaHorizontal;

                switch (VerticalAlignment)
                {
                    case System.Windows.VerticalAlignment.Bottom:
                        // Dragging down gives a negative delta, which grows the height, and
                        // dragging up shrinks it. With ActualHeight 100, MinHeight 80 and a change
                        // of -30, the delta is min(30, 20) = 20 and the height becomes 80.
                        deltaVertical = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        designerItem.Height -= deltaVertical;
                        break;
                    case System.Windows.VerticalAlignment.Top:
                        deltaVertical = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        // Moving the top by the same amount the height shrinks keeps the bottom
                        // edge in place; the left edge below works the same way.
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + deltaVertical);
                        designerItem.Height -= deltaVertical;
                        break;
                    default:
                        break;
                }

                switch (HorizontalAlignment)
                {
                    case System.Windows.HorizontalAlignment.Left:
                        deltaHorizontal = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + deltaHorizontal);
                        designerItem.Width -= deltaHorizontal;
                        break;
                    case System.Windows.HorizontalAlignment.Right:
                        deltaHorizontal = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        designerItem.Width -= deltaHorizontal;
                        break;
                    default:
                        break;
                }
            }

            // The event is marked handled even when DataContext is not a Control.
            e.Handled = true;
        }
    }
}

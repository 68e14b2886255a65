/*
 * Raises a TouchClick routed event when a finger or pen is lifted close to where it went down.
 * Touch and stylus each keep their own flag but share the press point. A down arms the flag, a
 * move beyond the hold radius clears it, and an up with the flag still set raises the click.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Input;
using System.Media;
using Microsoft.Win32;
using System.Windows.Threading;

namespace LanvaTo.Classes
{
    class CManipulationButton : System.Windows.Controls.Button
    {
        public static readonly RoutedEvent TouchClickEvent = EventManager.RegisterRoutedEvent("TouchClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CManipulationButton));

        [Description("Select Completed")]
        public event RoutedEventHandler TouchClick
        {
            add { AddHandler(TouchClickEvent, value); }
            remove { RemoveHandler(TouchClickEvent, value); }
        }

        protected virtual void OnTouchClick()
        {
            RoutedEventArgs newEvent = new RoutedEventArgs(CManipulationButton.TouchClickEvent);
            this.RaiseEvent(newEvent);
        }

        bool isTouch = false;
        bool isStylus = false;
        /// <summary>
        /// Both the touch and the stylus down handlers write this point, so the most recent down of
        /// either kind sets the centre for both move checks.
        /// </summary>
        Point pressPos;
        /// <summary>
        /// Distance in device-independent units from pressPos, compared with strict less-than. A
        /// press at (5,5) that moves to (12,12), about 9.9 away, stays armed. A move to (13,13),
        /// about 11.3 away, or to exactly 10 away cancels the click.
        /// </summary>
        int MouseHoldRadius = 10;

        private bool checkPointInCircle(Point center, double radius, Point point)
        {
            double dis = Math.Sqrt(Math.Pow(center.X - point.X,2)+Math.Pow(center.Y - point.Y,2));
            if(dis<radius){
                return true;
            }else{
                return false;
            }
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            // A second touch down while one is already tracked clears the flag instead of
            // re-arming it, so a two-finger press yields no click.
            if (!isTouch)
            {
                isTouch = true;
                pressPos = e.GetTouchPoint(this).Position;
            }
            else
            {
                isTouch = false;
            }
            base.OnTouchDown(e);
        }
        protected override void OnTouchMove(TouchEventArgs e)
        {
            Point touchPoint = e.GetTouchPoint(this).Position;
            // Once cleared, the flag stays false for the rest of the contact, because a move can
            // only keep it set.
            if (isTouch && checkPointInCircle(pressPos,MouseHoldRadius,touchPoint))
            {
                isTouch = true;
            }
            else
            {
                isTouch = false;
            }
            base.OnTouchMove(e);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {            
            if(isTouch == true){
                isTouch = false;
                OnTouchClick();
            }
            base.OnTouchUp(e);
        }
        
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Mouse events promoted from a stylus carry a StylusDevice. Marking them handled keeps
            // handlers further along the route from seeing the pen as a mouse.
            if (null != e.StylusDevice)
            {
                e.Handled = true;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (null != e.StylusDevice)
            {
                e.Handled = true;
            }
            base.OnMouseMove(e);
        }
        
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (null != e.StylusDevice)
            {
                e.Handled = true;
            }
            base.OnMouseUp(e);
        }


        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            if (!isStylus)
            {
                isStylus = true;
                pressPos = e.GetPosition(this);
            }
            else
            {
                isStylus = false;
            }
            base.OnStylusDown(e);
        }
        protected override void OnStylusMove(StylusEventArgs e)
        {
            if (isStylus && checkPointInCircle(pressPos, MouseHoldRadius, e.GetPosition(this)))
            {
                isStylus = true;
            }
            else
            {
                isStylus = false;
            }
            base.OnStylusMove(e);
        }

        protected override void OnStylusUp(StylusEventArgs e)
        {
            if (isStylus == true)
            {
                isStylus = false;
                // A finger tap also comes as touch events, whose OnTouchUp raises the click.
                if (e.StylusDevice.TabletDevice.Type != TabletDeviceType.Touch)
                    OnTouchClick();
            }
            base.OnStylusUp(e);
        }

    }

}

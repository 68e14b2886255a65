/*
 * Adds a pen-driven TouchClick routed event to a toggle button. A stylus down records the press
 * point, a move beyond the hold radius cancels it, and a stylus up still within range raises the
 * event. Mouse events promoted from a stylus are marked handled so they do not reach handlers
 * further along the route.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LanvaTo.Classes
{
    internal class CToggleButton : ToggleButton
    {
        public static readonly RoutedEvent TouchClickEvent = EventManager.RegisterRoutedEvent("TouchClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (CToggleButton));
        /// <summary>
        /// Compared with strict less-than, so a contact that reaches exactly 10 units from the
        /// press point no longer counts as a click.
        /// </summary>
        private int MouseHoldRadius = 10;

        private bool hasTouch;
        private bool isStylus;

        private Point pressPos;

        [Description("ToggleButton TouchClick")]
        public event RoutedEventHandler TouchClick
        {
            add { AddHandler(TouchClickEvent, value); }
            remove { RemoveHandler(TouchClickEvent, value); }
        }

        protected virtual void OnTouchClick()
        {
            var newEvent = new RoutedEventArgs(TouchClickEvent);
            RaiseEvent(newEvent);
        }

        private bool checkPointInCircle(Point center, double radius, Point point)
        {
            var dis = Math.Sqrt(Math.Pow(center.X - point.X, 2) + Math.Pow(center.Y - point.Y, 2));
            if (dis < radius)
                return true;

            return false;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                e.Handled = true;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (e.StylusDevice != null)
                e.Handled = true;
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                e.Handled = true;
            base.OnMouseUp(e);
        }

        protected override void OnStylusDown(StylusDownEventArgs e)
        {
            // A second stylus down while one is armed disarms instead, so overlapping contacts
            // give no click.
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
                isStylus = true;
            else
                isStylus = false;
            base.OnStylusMove(e);
        }

        protected override void OnStylusUp(StylusEventArgs e)
        {
            // No TabletDeviceType check is made here, so any stylus up that passes the hold test
            // raises the click.
            if (isStylus)
            {
                isStylus = false;
                OnTouchClick();
            }
            base.OnStylusUp(e);
        }
    }
}

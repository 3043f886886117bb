/*
 * Immutable mouse event data set once in the constructor; Location builds a new
 * System.Drawing.Point from X and Y on each read, not the Xamarin Point alias imported here.
 */
using System;
using System.Drawing;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace System.Windows.Forms
{
    public class MouseEventArgs : EventArgs
    {
        public MouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta)
        {
            Button = button;
            Clicks = clicks;
            X = x;
            Y = y;
            Delta = delta;
        }
        public MouseButtons Button { get; }

        public int Clicks { get; }

        public int X { get; }

        public int Y { get; }

        public int Delta { get; }

        public System.Drawing.Point Location => new System.Drawing.Point(X, Y);
    }
}

/*
 * Provides the properties, events and methods of a Windows Forms NotifyIcon as storage only: the
 * properties hold whatever is assigned, nothing in the class raises any of the declared events,
 * and both ShowBalloonTip overloads return without acting.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public sealed class NotifyIcon : Component
    {
        public NotifyIcon() { }
        /// <summary>
        /// The container argument is neither stored nor used.
        /// </summary>
        public NotifyIcon(IContainer container) { }
        public object Tag { get; set; }
        public string Text {  get; set; }
        public Icon Icon { get; set; }

        public string BalloonTipTitle { get; set; }

        public bool Visible { get; set; }
        public string BalloonTipText { get; set; }

        public event MouseEventHandler MouseMove;
        public event EventHandler BalloonTipClicked;
        public event EventHandler BalloonTipClosed;
        public event EventHandler BalloonTipShown;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseDoubleClick;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;


        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon) { }
        public void ShowBalloonTip(int timeout) { }
    }
}

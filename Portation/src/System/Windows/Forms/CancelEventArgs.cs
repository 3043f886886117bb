using System;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class CancelEventArgs : EventArgs
    {
        public CancelEventArgs()
        {
        }
    }

    /// <summary>
    /// Cancel starts from the constructor argument and handlers may change it afterwards.
    /// </summary>
    public class FormClosingEventArgs : CancelEventArgs
    {
        public FormClosingEventArgs(CloseReason closeReason, bool cancel)
        {
            CloseReason = closeReason;
            Cancel = cancel;
        }

        public CloseReason CloseReason { get; }

        /// <summary>
        ///  Gets or sets a value indicating whether the event
        ///  should be canceled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Carries no data; it only signals that closing finished.
    /// </summary>
    public class FormClosedEventArgs : EventArgs
    {
        public FormClosedEventArgs()
        {

        }
    }
}

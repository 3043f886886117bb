/*
 * Event data holding the control an event concerns, which only the constructor sets.
 */
namespace System.Windows.Forms
{
    public class ControlEventArgs : EventArgs
    {
        public Control Control { get; private set; }

        public ControlEventArgs(Control control)
        {
            this.Control = control;

        }

    }
}

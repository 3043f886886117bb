/*
 * Event data for painting; it has no members of its own.
 */
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class PaintEventArgs : EventArgs
    {
        public PaintEventArgs()
        {
        }
    }
}

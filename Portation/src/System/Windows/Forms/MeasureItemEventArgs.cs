/*
 * Event data for measuring items; it has no members of its own.
 */
namespace System.Windows.Forms
{
    public class MeasureItemEventArgs : EventArgs
    {
        public MeasureItemEventArgs()
        {
        }
    }
}

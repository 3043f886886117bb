/*
 * Event data for drag events; it has no members of its own.
 */
namespace System.Windows.Forms
{
    public class DragEventArgs : EventArgs
    {
        public DragEventArgs()
        {
        }
    }
}

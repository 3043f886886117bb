/*
 * Event data for a list item's pending check-state change; NewValue is the only settable member,
 * so handlers can overwrite it.
 */
namespace System.Windows.Forms
{
    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState newCheckValue, CheckState currentValue)
        {
        }

        public int Index { get; }
        public CheckState NewValue { get; set; }
        public CheckState CurrentValue { get; }
    }
}

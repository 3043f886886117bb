namespace System.Windows.Forms
{
    /// <summary>
    /// Item of the desktop list view surface; the surface keeps no items, so it holds nothing.
    /// </summary>
    public class ListViewItem
    {
        public ListViewItem()
        {
        }
    }
}

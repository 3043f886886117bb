namespace System.Windows.Forms
{
    /// <summary>
    /// Image list of the desktop list view and tab control surfaces; nothing reads images from it.
    /// </summary>
    public class ImageList
    {
        public ImageList()
        {
        }
    }
}

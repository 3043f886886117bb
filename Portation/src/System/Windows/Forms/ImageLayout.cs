namespace System.Windows.Forms
{
    /// <summary>
    /// Layout of a background image inside a control.
    /// </summary>
    public enum ImageLayout
    {
        None,
        Tile,
        Center,
        Stretch,
        Zoom
    }
}

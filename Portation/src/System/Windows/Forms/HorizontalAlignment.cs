namespace System.Windows.Forms
{
    /// <summary>
    /// Horizontal alignment of text in a text box.
    /// </summary>
    public enum HorizontalAlignment
    {
        Left,
        Right,
        Center
    }
}

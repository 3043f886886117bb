namespace System.Windows.Forms
{
    /// <summary>
    /// Scroll bars of a multiline text box.
    /// </summary>
    public enum ScrollBars
    {
        None,
        Horizontal,
        Vertical,
        Both
    }
}

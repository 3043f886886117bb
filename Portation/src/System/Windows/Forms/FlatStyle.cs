namespace System.Windows.Forms
{
    /// <summary>
    /// Flat style of buttons and combo boxes; kept for desktop compatibility.
    /// </summary>
    public enum FlatStyle
    {
        Flat,
        Popup,
        Standard,
        System
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// Source of auto-completion strings; kept for desktop compatibility.
    /// </summary>
    public enum AutoCompleteSource
    {
        None = 128,
        ListItems = 256,
        CustomSource = 64
    }
}

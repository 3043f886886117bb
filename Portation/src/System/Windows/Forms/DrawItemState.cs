namespace System.Windows.Forms
{
    /// <summary>
    /// State of an owner-drawn item.
    /// </summary>
    [Flags]
    public enum DrawItemState
    {
        None = 0,
        Selected = 1,
        Grayed = 2,
        Disabled = 4,
        Checked = 8,
        Focus = 16,
        Default = 32
    }
}

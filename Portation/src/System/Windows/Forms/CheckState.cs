namespace System.Windows.Forms
{
    /// <summary>
    /// State of a check box item.
    /// </summary>
    public enum CheckState
    {
        Unchecked,
        Checked,
        Indeterminate
    }
}

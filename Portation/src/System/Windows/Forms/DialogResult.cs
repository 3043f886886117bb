namespace System.Windows.Forms
{
    /// <summary>
    /// Answer of a dialog or a message box.
    /// </summary>
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No
    }
}

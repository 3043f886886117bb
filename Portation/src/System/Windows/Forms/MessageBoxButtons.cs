namespace System.Windows.Forms
{
    /// <summary>
    /// Buttons shown by a message box.
    /// </summary>
    public enum MessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}

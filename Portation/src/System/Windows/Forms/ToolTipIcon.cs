namespace System.Windows.Forms
{
    /// <summary>
    /// Icon of a balloon tip.
    /// </summary>
    public enum ToolTipIcon
    {
        None,
        Info,
        Warning,
        Error
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// Why a form is being closed.
    /// </summary>
    public enum CloseReason
    {
        None,
        WindowsShutDown,
        MdiFormClosing,
        UserClosing,
        TaskManagerClosing,
        FormOwnerClosing,
        ApplicationExitCall
    }
}

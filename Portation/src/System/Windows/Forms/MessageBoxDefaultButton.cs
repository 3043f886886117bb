namespace System.Windows.Forms
{
    /// <summary>
    /// Which message box button is the default one.
    /// </summary>
    public enum MessageBoxDefaultButton
    {
        Button1 = 0x00000000,
        Button2 = 0x00000100,
        Button3 = 0x00000200
    }
}

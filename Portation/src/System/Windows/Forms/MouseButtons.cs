namespace System.Windows.Forms
{
    /// <summary>
    /// Mouse buttons; on a touch screen a tap is reported as Left.
    /// </summary>
    [Flags]
    public enum MouseButtons
    {
        None = 0,
        Left = 0x00100000,
        Right = 0x00200000,
        Middle = 0x00400000
    }
}

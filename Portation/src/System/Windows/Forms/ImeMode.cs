namespace System.Windows.Forms
{
    /// <summary>
    /// Input method state; kept for desktop compatibility.
    /// </summary>
    public enum ImeMode
    {
        Inherit = -1,
        NoControl = 0,
        On = 1,
        Off = 2,
        Disable = 3
    }
}

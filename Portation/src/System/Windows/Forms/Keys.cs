namespace System.Windows.Forms
{
    /// <summary>
    /// Key codes with modifier flags; KeyCode and Modifiers mask the two halves.
    /// </summary>
    [Flags]
    public enum Keys
    {
        None = 0,
        KeyCode = 0x0000FFFF,
        Shift = 0x00010000,
        Control = 0x00020000,
        Alt = 0x00040000,
        Modifiers = unchecked((int)0xFFFF0000)
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// Where the tabs of a tab control sit.
    /// </summary>
    public enum TabAlignment
    {
        Top,
        Bottom,
        Left,
        Right
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// When a link label underlines its text.
    /// </summary>
    public enum LinkBehavior
    {
        SystemDefault,
        AlwaysUnderline,
        HoverUnderline,
        NeverUnderline
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// How the tabs of a tab control look.
    /// </summary>
    public enum TabAppearance
    {
        Normal,
        Buttons,
        FlatButtons
    }
}

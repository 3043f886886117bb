namespace System.Windows.Forms
{
    /// <summary>
    /// What a tab control is doing when it raises Selecting or Deselecting.
    /// </summary>
    public enum TabControlAction
    {
        Selecting,
        Selected,
        Deselecting,
        Deselected
    }
}

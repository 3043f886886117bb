namespace System.Windows.Forms
{
    /// <summary>
    /// Sort order of list items.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}

namespace System.Windows.Forms
{
    /// <summary>
    /// Auto-completion mode of a combo box; kept for desktop compatibility.
    /// </summary>
    public enum AutoCompleteMode
    {
        None,
        Suggest,
        Append,
        SuggestAppend
    }
}

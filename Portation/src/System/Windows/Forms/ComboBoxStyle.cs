namespace System.Windows.Forms
{
    /// <summary>
    /// Style of a combo box; kept for desktop compatibility.
    /// </summary>
    public enum ComboBoxStyle
    {
        Simple,
        DropDown,
        DropDownList
    }
}

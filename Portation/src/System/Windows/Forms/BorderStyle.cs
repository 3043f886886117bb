namespace System.Windows.Forms
{
    /// <summary>
    /// Border of a control.
    /// </summary>
    public enum BorderStyle
    {
        None,
        FixedSingle,
        Fixed3D
    }
}

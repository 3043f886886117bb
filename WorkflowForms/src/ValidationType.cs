namespace WorkflowForms
{
    /// <summary>
    /// How objects that fail a checking are marked: an asterisk beside them or a flat coloured bar.
    /// </summary>
    public enum ValidationType
    {
        Asterisk,
        Flat
    }
}

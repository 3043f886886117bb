namespace WorkflowForms
{
    /// <summary>
    /// Raised when a data connection adds or removes the link between an access point and itself.
    /// </summary>
    public delegate void AccessPointChangeHandler(IAccessPointDataConnection dataConnection, string name);
}

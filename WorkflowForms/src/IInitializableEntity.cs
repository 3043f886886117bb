namespace WorkflowForms
{
    /// <summary>
    /// A part of a form that is created first and initialized later, so parts can find each other
    /// while the form loads.
    /// </summary>
    public interface IInitializableEntity
    {
        bool IsInitialized { get; }
    }
}

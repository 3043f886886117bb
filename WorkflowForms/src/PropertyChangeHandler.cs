/*
 * Delegate type of PropertyChange events: the sender and its changed property's name.
 */
namespace WorkflowForms
{
    public delegate void PropertyChangeHandler(IPropertied sender, string propertyName);
}

/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace WorkflowForms
{
    public delegate void LoginChangedHandler();
}

using System;

namespace WorkflowForms
{
    /// <summary>
    /// A checking that fired (or stopped firing) on an object: its group, which the form counts
    /// fired checkings by, and the message shown at the object.
    /// </summary>
    public class CheckingEventArgs : EventArgs
    {
        public CheckingEventArgs(string groupName, string message)
        {
            this.GroupName = groupName;
            this.Message = message;
        }

        public string GroupName { get; }

        public string Message { get; }
    }
}

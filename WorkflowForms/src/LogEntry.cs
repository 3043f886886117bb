using System.Diagnostics;

namespace WorkflowForms
{
    /// <summary>
    /// One record for Logger.Write.
    /// </summary>
    public class LogEntry
    {
        public string Message { get; set; }
        public EventLogEntryType Severity { get; set; }

        /// <summary>
        /// The form the record is about, if any.
        /// </summary>
        public IWorkflowForm Form { get; set; }
    }
}

using System.Threading.Tasks;

namespace WorkflowForms
{
    /// <summary>
    /// What a form asks of the application it runs in.
    /// </summary>
    public interface IWorkflowFormsApp
    {
        /// <summary>
        /// Brings the chosen mobile app's form files (and, when checkBinary, its binaries) up to
        /// date with the engine.
        /// </summary>
        Task SourceFileDownload(bool checkSource, bool checkBinary = false);
    }
}

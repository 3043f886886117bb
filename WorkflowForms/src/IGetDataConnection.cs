using System.Threading.Tasks;

namespace WorkflowForms
{
    /// <summary>
    /// A connection that reads data; its properties are read by name and it loads its data in
    /// PostInit, once the form is shown.
    /// </summary>
    public interface IGetDataConnection : IDataConnection, IPropertied
    {
        event PropertyChangeHandler PropertyChange;

        Task PostInit();
    }
}

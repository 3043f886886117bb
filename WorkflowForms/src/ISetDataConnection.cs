using System.Collections.Generic;

namespace WorkflowForms
{
    /// <summary>
    /// A connection that writes data: setting one of its properties writes the "Value" parameter
    /// to its target.
    /// </summary>
    public interface ISetDataConnection : IDataConnection
    {
        void SetProperty(string propertyName, Dictionary<string, object> parameters);
    }
}

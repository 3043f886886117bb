using System.Collections.Generic;

namespace WorkflowForms
{
    /// <summary>
    /// A connection that tells whether the user may use the named access points.
    /// </summary>
    public interface IAccessPointDataConnection : IDataConnection
    {
        string Name { get; }

        event AccessPointChangeHandler AccessPointChange;

        bool GetAccessPointValue(string name);

        IEnumerable<string> GetAccessPointsList();
    }
}

using System.Xml;

namespace WorkflowForms
{
    /// <summary>
    /// A data connection plug-in, created by Type and Assembly from
    /// Form/DataConnections/DataConnection; it is also a get, set or access-point connection.
    /// </summary>
    public interface IDataConnection : IInitializableEntity
    {
        void Init(XmlNode node, IWorkflowForm form);

        /// <summary>
        /// Tells listeners that the connection's data may have changed.
        /// </summary>
        void OnChange();

        /// <summary>
        /// Raises the property changes held back while the connection was initializing.
        /// </summary>
        void SendPropertiesChanges(IWorkflowForm form);
    }
}

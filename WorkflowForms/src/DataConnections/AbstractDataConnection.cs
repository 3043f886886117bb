/*
 * Connections that derive from this class buffer their property-change notifications until Init
 * completes. Before that, OnPropertyChange records each changed property name once; afterwards it
 * raises PropertyChange at once. SendPropertiesChanges replays the recorded names in the order
 * they were first recorded.
 */
using System.Collections.Generic;
using System.Xml;

namespace WorkflowForms.DataConnections
{
    /// <summary>
    /// Base of data connection plug-ins: keeps the form and the connection's name, reads the
    /// connection's own XML in InternalInit, and holds back the property changes made while it
    /// initializes until SendPropertiesChanges.
    /// </summary>
    public abstract class AbstractDataConnection : AbstarctDependable, IDataConnection, IPropertied
    {
        protected readonly IWorkflowForm form;
        protected readonly string name;
        private bool initialized;
        private readonly List<string> heldChanges = new List<string>();

        public event PropertyChangeHandler PropertyChange;

        protected AbstractDataConnection(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            // Name is read in the constructor, before Init, so it is available while the form is
            // still setting up its connections.
            this.name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Name");
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public void Init(XmlNode node, IWorkflowForm form)
        {
            InternalInit(node, form);
            // The flag is set only after InternalInit returns. If InternalInit throws, changes
            // keep being buffered.
            this.initialized = true;
        }

        protected abstract void InternalInit(XmlNode node, IWorkflowForm form);

        public abstract object GetProperty(string propertyName, Dictionary<string, object> parameters);

        public abstract void OnChange();

        protected void OnPropertyChange(string propertyName)
        {
            if (!this.initialized)
            {
                // Repeated changes collapse: two "Rows" changes during initialization are sent
                // once.
                if (!this.heldChanges.Contains(propertyName))
                    this.heldChanges.Add(propertyName);
            }
            else
                PropertyChange?.Invoke(this, propertyName);
        }

        public void SendPropertiesChanges(IWorkflowForm form)
        {
            // The list is copied and emptied before any handler runs. A handler that reports a new
            // change therefore cannot alter the loop.
            string[] changes = this.heldChanges.ToArray();
            this.heldChanges.Clear();
            foreach (string propertyName in changes)
                PropertyChange?.Invoke(this, propertyName);
        }
    }
}

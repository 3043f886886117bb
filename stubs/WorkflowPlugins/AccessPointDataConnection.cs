// Stand-in for an outside access-point data connection plug-in: grants access points by bound values.
using System;
using System.Collections.Generic;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms.DataConnections
{
    /// <summary>
    /// XML: AccessPoint elements, each with a Name and a data binding whose true value grants
    /// that access point. A change of the value raises AccessPointChange.
    /// </summary>
    public class AccessPointDataConnection : AbstractDataConnection, IAccessPointDataConnection
    {
        private readonly Dictionary<string, IDataBinding> accessPoints = new Dictionary<string, IDataBinding>();

        public event AccessPointChangeHandler AccessPointChange;

        public AccessPointDataConnection(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            DataBindingProvider provider = new DataBindingProvider();
            foreach (XmlNode accessPointNode in node.SelectNodes("AccessPoint"))
            {
                string accessPointName = XmlParser.GetRequiredAttributeValue<string>(form, accessPointNode, string.Empty, "Name");
                this.accessPoints.Add(accessPointName, provider.Create(this, accessPointNode, form, this));
                this.accessPoints[accessPointName].Change += (sender, e) => OnAccessPointChange(accessPointName);
            }
        }

        private void OnAccessPointChange(string accessPointName)
        {
            AccessPointChange?.Invoke(this, accessPointName);
            OnPropertyChange(accessPointName);
        }

        public bool GetAccessPointValue(string name)
        {
            return this.accessPoints[name].GetBoolValue();
        }

        public IEnumerable<string> GetAccessPointsList()
        {
            return this.accessPoints.Keys;
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            return GetAccessPointValue(propertyName);
        }

        public override void OnChange()
        {
        }
    }
}

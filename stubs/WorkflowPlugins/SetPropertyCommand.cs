// Stand-in for an outside command plug-in: sets a property of an object, of a set data connection or of the form.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: Object (an object's name) or DataConnection (a set data connection's name) or neither
    /// (the form), Property, and a Value element with the data binding of the value to set.
    /// </summary>
    public class SetPropertyCommand : AbstractCommand
    {
        private string objectName;
        private string dataConnectionName;
        private string propertyName;
        private IDataBinding value;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.objectName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Object", null);
            this.dataConnectionName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "DataConnection", null);
            this.propertyName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Property");
            this.value = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), "Value", this.name, null);
        }

        public override Task Execute()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "Value", this.value?.GetValue() } };
            if (this.objectName != null)
                this.form.GetControl(this.objectName).SetProperty(this.propertyName, parameters);
            else if (this.dataConnectionName != null)
                this.form.GetSetDataConnection(this.dataConnectionName).SetProperty(this.propertyName, parameters);
            else
                this.form.SetProperty(this.propertyName, parameters);
            return Task.CompletedTask;
        }
    }
}

// Stand-in for an outside command plug-in: opens a child form of the app.
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: Path of the form's file (relative to the form) and Parameter elements, each with a Name
    /// and the data binding of the value the child form gets as that parameter.
    /// </summary>
    public class ShowFormCommand : AbstractCommand
    {
        private string path;
        private readonly Dictionary<string, IDataBinding> parameters = new Dictionary<string, IDataBinding>();

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.path = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Path");
            DataBindingProvider provider = new DataBindingProvider();
            foreach (XmlNode parameterNode in node.SelectNodes("Parameter"))
                this.parameters.Add(XmlParser.GetRequiredAttributeValue<string>(form, parameterNode, string.Empty, "Name"), provider.Create(this, parameterNode, form, null));
        }

        public override Task Execute()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, IDataBinding> parameter in this.parameters)
                values.Add(parameter.Key, parameter.Value.GetValue());
            WorkflowForm workflowForm = (WorkflowForm)this.form;
            return workflowForm.ShowForm(workflowForm, this.path, false, values, workflowForm.ScaleFactor, false, false, false);
        }
    }
}

// Stand-in for an outside command plug-in: loads the data of a get data connection again.
using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: DataConnection, the name of a get data connection of the form. Its data is loaded as on
    /// the form's start and announced to its bindings.
    /// </summary>
    public class RefreshDataConnectionCommand : AbstractCommand
    {
        private string dataConnectionName;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.dataConnectionName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "DataConnection");
        }

        public override Task Execute()
        {
            return this.form.GetDataConnection(this.dataConnectionName).PostInit();
        }
    }
}

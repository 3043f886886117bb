// Stand-in for an outside command plug-in: closes the form it belongs to.
using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: nothing of its own. The form closes as by the user, so a closing handler may cancel it.
    /// </summary>
    public class CloseFormCommand : AbstractCommand
    {
        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
        }

        public override Task Execute()
        {
            this.form.CloseForm(false, false);
            return Task.CompletedTask;
        }
    }
}

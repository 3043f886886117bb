// Stand-in for an outside command plug-in: shows a context menu of the form.
using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: ContextMenu, the name of a context menu of the form. Its items are offered to the user,
    /// and the one picked runs its commands.
    /// </summary>
    public class ShowContextMenuCommand : AbstractCommand
    {
        private string contextMenuName;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.contextMenuName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "ContextMenu");
        }

        public override Task Execute()
        {
            WorkflowForm workflowForm = (WorkflowForm)this.form;
            workflowForm.ShowContextMenu(workflowForm.GetContextMenu(this.contextMenuName));
            return Task.CompletedTask;
        }
    }
}

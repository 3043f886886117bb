using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// Base of command plug-ins: keeps the form and the command's name, and reads the command's
    /// own XML in InternalInit.
    /// </summary>
    public abstract class AbstractCommand : ICommand
    {
        protected IWorkflowForm form;
        protected string name;
        private bool initialized;

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public void Init(XmlNode node, IWorkflowForm form)
        {
            this.form = form;
            this.name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Name");
            InternalInit(node, form);
            this.initialized = true;
        }

        protected abstract void InternalInit(XmlNode node, IWorkflowForm form);

        public abstract Task Execute();
    }
}

// Stand-in for an outside command plug-in: logs on to the engine as another user.
using System.Threading.Tasks;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: the elements UserName and Password with data bindings, and the attributes LongToken and
    /// Remember (False by default). A refused logon throws.
    /// </summary>
    public class LogonCommand : AbstractCommand
    {
        private IDataBinding userName;
        private IDataBinding password;
        private bool longToken;
        private bool remember;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            DataBindingProvider provider = new DataBindingProvider();
            this.userName = XmlParser.GetElementDataBinding(this, form, node, provider, "UserName", this.name, null);
            this.password = XmlParser.GetElementDataBinding(this, form, node, provider, "Password", this.name, null);
            this.longToken = XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "LongToken", false);
            this.remember = XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Remember", false);
        }

        public override Task Execute()
        {
            return ((WorkflowForm)this.form).LogonAsUser(this.userName.GetStringValue(), this.password.GetStringValue(), this.longToken, this.remember);
        }
    }
}

// Stand-in for an outside command plug-in: shows an image file in the image viewer.
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Forms;

namespace WorkflowForms.Commands
{
    /// <summary>
    /// XML: Path of the image file (relative to the form) and Popup (False by default: the viewer
    /// is a page of its own).
    /// </summary>
    public class ShowImageCommand : AbstractCommand
    {
        private string path;
        private bool isPopup;

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.path = form.GetPath(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Path"));
            this.isPopup = XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Popup", false);
        }

        public override Task Execute()
        {
            return ((WorkflowForm)this.form).ShowImageViewer(this.isPopup, ImageSource.FromFile(this.path), this.path);
        }
    }
}

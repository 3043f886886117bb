using System.Windows.Forms;
using System.Xml;
using WorkflowForms.ContextMenus.Items.Abstract;

namespace WorkflowForms.ContextMenus.Abstract
{
    /// <summary>
    /// A context menu of a form, read from Form/ContextMenus/ContextMenu.
    /// </summary>
    public interface IContextMenu : IPropertied, IInitializableEntity
    {
        void Init(XmlNode node, IWorkflowForm form);
        void OnChange();
        void SendPropertiesChanges(IWorkflowForm form);
        ContextMenuStrip GetContextMenu();
        AbstractMenuItem GetToolStripItem(string name);
    }
}

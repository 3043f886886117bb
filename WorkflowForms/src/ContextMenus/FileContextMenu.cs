using System.Xml;

namespace WorkflowForms.ContextMenus
{
    /// <summary>
    /// A menu for a file (Type "FileContextMenu"): the FilePath element holds a data binding of
    /// the path, relative to the form's folder or rooted; the menu opens the file or copies its
    /// path, then shows its MenuItem elements. Property: FilePath (the full path).
    /// </summary>
    public class FileContextMenu : LinkContextMenu
    {
        public FileContextMenu(IWorkflowForm form, XmlNode node) : base(form, node, "FilePath", "open_file", "copy_file_path")
        {
        }

        protected override string GetTarget(string value)
        {
            return this.form.GetPath(value);
        }
    }
}

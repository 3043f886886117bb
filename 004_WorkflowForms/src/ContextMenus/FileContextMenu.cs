using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common;
using WorkflowForms.ContextMenus.Items;
using WorkflowForms.ContextMenus.Items.Abstract;
using WorkflowForms.DataBindings;

namespace WorkflowForms.ContextMenus
{
    /// <summary>
    /// A menu for a file (Type "FileContextMenu"): the FilePath element holds a data binding of
    /// the path, relative to the form's folder or rooted; the menu opens the file or copies its
    /// path, then shows its MenuItem elements. Property: FilePath (the full path).
    /// </summary>
    public class FileContextMenu : ContextMenu
    {
        private const string FILE_PATH = "FilePath";

        private IDataBinding filePathDataBinding;
        private AbstractMenuItem[] fileItems;

        public FileContextMenu(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.filePathDataBinding = this.GetRequiredDataBinding(node, FILE_PATH);
            this.fileItems = new AbstractMenuItem[]
            {
                new ActionMenuItem(form, null, StringManager.GetSysString("open_file"), () => Xamarin.Forms.Device.OpenUri(new Uri(this.GetFilePath()))),
                new ActionMenuItem(form, null, StringManager.GetSysString("copy_file_path"), () => Clipboard.SetText(this.GetFilePath()))
            };
            base.InternalInit(node, form);
        }

        private string GetFilePath()
        {
            return this.form.GetPath(this.filePathDataBinding.GetStringValue());
        }

        protected override IEnumerable<AbstractMenuItem> GetItems()
        {
            return this.fileItems.Concat(base.GetItems());
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(FILE_PATH, StringComparison.OrdinalIgnoreCase))
                return this.GetFilePath();
            return base.GetProperty(propertyName, parameters);
        }
    }
}

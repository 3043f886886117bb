using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common;

namespace WorkflowForms.ContextMenus.Items.Abstract
{
    /// <summary>
    /// An item of a context menu, shown through its ToolStripMenuItem. Its Text and Visible can
    /// be read by name.
    /// </summary>
    public abstract class AbstractMenuItem : IPropertied
    {
        private const string TEXT = "Text";
        private const string VISIBLE = "Visible";

        protected AbstractMenuItem(string name)
        {
            this.ToolStripItem = new ToolStripMenuItem { Name = name, Visible = true, Enabled = true };
            this.ToolStripItem.Click += (sender, e) => this.OnClick();
        }

        public string Name
        {
            get { return this.ToolStripItem.Name; }
        }

        public ToolStripMenuItem ToolStripItem { get; }

        /// <summary>
        /// Called before the menu is shown, so the item shows its current text and visibility.
        /// </summary>
        public virtual void Refresh()
        {
        }

        protected abstract void OnClick();

        public object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(TEXT, StringComparison.OrdinalIgnoreCase))
                return this.ToolStripItem.Text;
            if (propertyName.Equals(VISIBLE, StringComparison.OrdinalIgnoreCase))
                return this.ToolStripItem.Visible;
            throw new Exception(string.Format(StringManager.GetLogString("menu_item_get_property_not_exists"), propertyName, this.Name));
        }
    }
}

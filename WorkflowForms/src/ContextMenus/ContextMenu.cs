using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common;
using WorkflowForms.ContextMenus.Abstract;
using WorkflowForms.ContextMenus.Items;
using WorkflowForms.ContextMenus.Items.Abstract;
using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;

namespace WorkflowForms.ContextMenus
{
    /// <summary>
    /// A context menu of a form (Form/ContextMenus/ContextMenu, Type "ContextMenu" or none). Its
    /// items are its MenuItem elements (see MenuItem). Texts and visibility are read each time the
    /// menu is shown, so a menu raises no property changes.
    /// </summary>
    public class ContextMenu : IContextMenu
    {
        private const string MENU_ITEM_ELEMENT = "MenuItem";

        private readonly string name;
        private readonly ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
        private readonly List<AbstractMenuItem> items = new List<AbstractMenuItem>();
        private bool initialized;
        protected IWorkflowForm form;

        public ContextMenu(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            this.name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Name");
        }

        public string Name
        {
            get { return this.name; }
        }

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public void Init(XmlNode node, IWorkflowForm form)
        {
            this.InternalInit(node, form);
            this.initialized = true;
        }

        protected virtual void InternalInit(XmlNode node, IWorkflowForm form)
        {
            foreach (XmlNode itemNode in node.SelectNodes(MENU_ITEM_ELEMENT))
                this.items.Add(new MenuItem(form, itemNode));
        }

        public void OnChange()
        {
        }

        public void SendPropertiesChanges(IWorkflowForm form)
        {
        }

        /// <summary>
        /// The strip is filled anew with the items visible now.
        /// </summary>
        public ContextMenuStrip GetContextMenu()
        {
            this.contextMenuStrip.Items.Clear();
            foreach (AbstractMenuItem item in this.GetItems())
            {
                item.Refresh();
                if (item.ToolStripItem.Visible)
                    this.contextMenuStrip.Items.Add(item.ToolStripItem);
            }
            return this.contextMenuStrip;
        }

        /// <summary>
        /// The items to show: a derived menu puts its own ones before the MenuItem elements.
        /// </summary>
        protected virtual IEnumerable<AbstractMenuItem> GetItems()
        {
            return this.items;
        }

        /// <summary>
        /// Only items read from MenuItem elements have names to find them by.
        /// </summary>
        public AbstractMenuItem GetToolStripItem(string name)
        {
            return this.items.FirstOrDefault(item => item.Name == name);
        }

        public virtual object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            throw new Exception(string.Format(StringManager.GetLogString("context_menu_get_property_not_exists"), propertyName, this.name));
        }

        /// <summary>
        /// A data binding element the menu cannot do without.
        /// </summary>
        protected IDataBinding GetRequiredDataBinding(XmlNode node, string elementName)
        {
            IDataBinding dataBinding = XmlParser.GetElementDataBinding(this, this.form, node, new DataBindingProvider(), elementName, this.name, null);
            if (dataBinding == null)
                throw new InvalidXmlException(string.Format(StringManager.GetLogString("element_not_found"), elementName, Logger.IndentXml(node.OuterXml)));
            return dataBinding;
        }
    }
}

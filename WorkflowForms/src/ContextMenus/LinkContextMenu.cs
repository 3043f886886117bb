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
    /// A menu for a link (Type "LinkContextMenu"): the Link element holds a data binding of the
    /// address; the menu opens it or copies it, then shows its MenuItem elements. Property: Link.
    /// </summary>
    public class LinkContextMenu : ContextMenu
    {
        private readonly string targetElement;
        private readonly string openTextKey;
        private readonly string copyTextKey;

        private IDataBinding targetDataBinding;
        private AbstractMenuItem[] targetItems;

        public LinkContextMenu(IWorkflowForm form, XmlNode node) : this(form, node, "Link", "open_link", "copy_link")
        {
        }

        /// <summary>
        /// A menu whose target element (named targetElement, also the name of its property) is
        /// opened or copied by its first two items.
        /// </summary>
        protected LinkContextMenu(IWorkflowForm form, XmlNode node, string targetElement, string openTextKey, string copyTextKey) : base(form, node)
        {
            this.targetElement = targetElement;
            this.openTextKey = openTextKey;
            this.copyTextKey = copyTextKey;
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.targetDataBinding = this.GetRequiredDataBinding(node, this.targetElement);
            this.targetItems = new AbstractMenuItem[]
            {
                new ActionMenuItem(form, null, StringManager.GetSysString(this.openTextKey), () => Xamarin.Forms.Device.OpenUri(new Uri(this.GetTarget(this.targetDataBinding.GetStringValue())))),
                new ActionMenuItem(form, null, StringManager.GetSysString(this.copyTextKey), () => Clipboard.SetText(this.GetTarget(this.targetDataBinding.GetStringValue())))
            };
            base.InternalInit(node, form);
        }

        /// <summary>
        /// The link itself.
        /// </summary>
        protected virtual string GetTarget(string value)
        {
            return value;
        }

        protected override IEnumerable<AbstractMenuItem> GetItems()
        {
            return this.targetItems.Concat(base.GetItems());
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(this.targetElement, StringComparison.OrdinalIgnoreCase))
                return this.GetTarget(this.targetDataBinding.GetStringValue());
            return base.GetProperty(propertyName, parameters);
        }
    }
}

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
        private const string LINK = "Link";

        private IDataBinding linkDataBinding;
        private AbstractMenuItem[] linkItems;

        public LinkContextMenu(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.linkDataBinding = this.GetRequiredDataBinding(node, LINK);
            this.linkItems = new AbstractMenuItem[]
            {
                new ActionMenuItem(form, null, StringManager.GetSysString("open_link"), () => Xamarin.Forms.Device.OpenUri(new Uri(this.linkDataBinding.GetStringValue()))),
                new ActionMenuItem(form, null, StringManager.GetSysString("copy_link"), () => Clipboard.SetText(this.linkDataBinding.GetStringValue()))
            };
            base.InternalInit(node, form);
        }

        protected override IEnumerable<AbstractMenuItem> GetItems()
        {
            return this.linkItems.Concat(base.GetItems());
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(LINK, StringComparison.OrdinalIgnoreCase))
                return this.linkDataBinding.GetStringValue();
            return base.GetProperty(propertyName, parameters);
        }
    }
}

/*
 * Turns a MenuItem element into a context-menu entry whose text and visibility follow data
 * bindings. The constructor reads all bindings and the command sequence once, so a malformed
 * element fails when the menu loads rather than when it opens. Refresh re-reads both bindings each
 * time it is called, and a click hands the stored commands to CommandSequence.TryExecute.
 */
using System.Xml;
using Common;
using WorkflowForms.ContextMenus.Items.Abstract;
using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;

namespace WorkflowForms.ContextMenus.Items
{
    /// <summary>
    /// An item read from a MenuItem element: Name attribute, Text and (optional) Visible elements
    /// holding data bindings, and an optional Commands element run when the item is picked.
    /// </summary>
    internal class MenuItem : AbstractMenuItem
    {
        private const string TEXT_ELEMENT = "Text";
        private const string VISIBLE_ELEMENT = "Visible";
        private const string COMMANDS_ELEMENT = "Commands";

        private readonly IWorkflowForm form;
        private readonly IDataBinding textDataBinding;
        private readonly IDataBinding visibleDataBinding;
        private readonly CommandSequence commandSequence;

        public MenuItem(IWorkflowForm form, XmlNode node) : base(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Name"))
        {
            this.form = form;
            this.textDataBinding = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), TEXT_ELEMENT, this.Name, null);
            // A null Text binding is rejected here because Refresh reads it without a null check.
            if (this.textDataBinding == null)
                throw new InvalidXmlException(string.Format(StringManager.GetLogString("element_not_found"), TEXT_ELEMENT, Logger.IndentXml(node.OuterXml)));
            this.visibleDataBinding = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), VISIBLE_ELEMENT, this.Name, null);
            this.commandSequence = XmlParser.GetCommands(this, form, node, COMMANDS_ELEMENT, false, null);
        }

        public override void Refresh()
        {
            this.ToolStripItem.Text = this.textDataBinding.GetStringValue();
            // Without a Visible element the item is always shown; a binding giving false hides it.
            this.ToolStripItem.Visible = this.visibleDataBinding == null || this.visibleDataBinding.GetBoolValue();
        }

        protected override async void OnClick()
        {
            // The error message names the item by its Name attribute, whereas ActionMenuItem names
            // it by its shown text.
            await CommandSequence.TryExecute(this.commandSequence, this.form, string.Format(StringManager.GetLogString("menu_item_commands_execute_error"), this.Name));
        }
    }
}

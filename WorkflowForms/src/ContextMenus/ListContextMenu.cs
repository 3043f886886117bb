using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common;
using WorkflowForms.ContextMenus.Items;
using WorkflowForms.ContextMenus.Items.Abstract;
using WorkflowForms.DataBindings;

namespace WorkflowForms.ContextMenus
{
    /// <summary>
    /// A menu of values (Type "ListContextMenu"): the ValueList element holds a data binding of a
    /// matrix whose rows are (value, text), the text being the value when the row has one cell.
    /// Picking a row sets the property SelectedValue and runs the menu's Commands element. The
    /// MenuItem elements follow the rows.
    /// </summary>
    public class ListContextMenu : ContextMenu
    {
        private const string VALUE_LIST = "ValueList";
        private const string COMMANDS = "Commands";
        private const string SELECTED_VALUE = "SelectedValue";

        private IDataBinding valueListDataBinding;
        private CommandSequence commandSequence;
        private object selectedValue;

        public ListContextMenu(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form)
        {
            this.valueListDataBinding = this.GetRequiredDataBinding(node, VALUE_LIST);
            this.commandSequence = XmlParser.GetCommands(this, form, node, COMMANDS, false, null);
            base.InternalInit(node, form);
        }

        /// <summary>
        /// The rows are read anew each time the menu is shown; empty rows are left out.
        /// </summary>
        protected override IEnumerable<AbstractMenuItem> GetItems()
        {
            List<AbstractMenuItem> rowItems = new List<AbstractMenuItem>();
            foreach (object[] row in this.valueListDataBinding.GetMatrixValue().Where(r => r != null && r.Length > 0))
            {
                object value = row[0];
                rowItems.Add(new ActionMenuItem(this.form, null, ValueConverter.GetStringValue(row.Length > 1 ? row[1] : value), () => this.Select(value)));
            }
            return rowItems.Concat(base.GetItems());
        }

        private async void Select(object value)
        {
            this.selectedValue = value;
            await CommandSequence.TryExecute(this.commandSequence, this.form, string.Format(StringManager.GetLogString("menu_item_commands_execute_error"), ValueConverter.GetStringValue(value)));
        }

        public override object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(SELECTED_VALUE, StringComparison.OrdinalIgnoreCase))
                return this.selectedValue;
            return base.GetProperty(propertyName, parameters);
        }
    }
}

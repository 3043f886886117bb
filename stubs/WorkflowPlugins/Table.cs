// Stand-in for an outside object plug-in: a table, of which only the user's settings are kept.
using System;
using System.Xml;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// XML: the common object properties (WindowsControl). The user's saved filter of the table
    /// (by the object's name) shows in a text box; a filter typed in is kept with the saved columns
    /// and sort as the user's settings of the table.
    /// </summary>
    public class Table : WindowsControl
    {
        private System.Windows.Forms.TextBox filterBox;

        protected override System.Windows.Forms.Control Control
        {
            get { return this.filterBox; }
        }

        public Table(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
        {
            this.filterBox = new System.Windows.Forms.TextBox(false);
            base.InternalInit(node, form, parentControl, parentWindowsControl);
            base.LoadProperties(form, node, this.filterBox);
            this.filterBox.Text = ((WorkflowForm)form).GetUserTableFilterInfo(this.name);
            this.filterBox.TextChanged += FilterBoxTextChanged;
            parentWindowsControl.Controls.Add(this.filterBox);
        }

        private void FilterBoxTextChanged(object sender, EventArgs e)
        {
            WorkflowForm workflowForm = (WorkflowForm)this.form;
            workflowForm.UpdateUserTableInfo(this.name, workflowForm.GetUserTableColumnInfo(this.name), this.filterBox.Text, workflowForm.GetUserTableSortInfo(this.name));
        }
    }
}

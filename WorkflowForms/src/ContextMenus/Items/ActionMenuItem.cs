using System;
using System.Diagnostics;
using Common;
using FormObjects.Animation.Aliases;
using WorkflowForms.ContextMenus.Items.Abstract;

namespace WorkflowForms.ContextMenus.Items
{
    /// <summary>
    /// An item that a menu makes itself (the link and file actions, the rows of a list). A
    /// failing action is logged and shown on the form's status bar, as failing commands are.
    /// </summary>
    internal class ActionMenuItem : AbstractMenuItem
    {
        private readonly IWorkflowForm form;
        private readonly Action action;

        public ActionMenuItem(IWorkflowForm form, string name, string text, Action action) : base(name)
        {
            this.form = form;
            this.action = action;
            this.ToolStripItem.Text = text;
        }

        protected override void OnClick()
        {
            try
            {
                this.action();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = string.Format(StringManager.GetLogString("menu_item_commands_execute_error"), this.ToolStripItem.Text) + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this.form });
                this.form.SetAnimation(AnimationType.Error);
                this.form.SetHint(StringManager.GetSysString("commands_completed_with_errors"), e);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Common;
using FormObjects.Animation.Aliases;

namespace WorkflowForms
{
    /// <summary>
    /// Commands of a form run one after another by name; the form shows its waiting animation
    /// while they run.
    /// </summary>
    public class CommandSequence
    {
        private readonly IWorkflowForm form;
        private readonly List<string> commandNames = new List<string>();

        public CommandSequence(IWorkflowForm form)
        {
            this.form = form;
        }

        public void Add(string commandName)
        {
            commandNames.Add(commandName);
        }

        /// <summary>
        /// Commands are looked up when the sequence runs, so a sequence may name commands the form
        /// loads later. The first failing command stops the rest.
        /// </summary>
        public async Task Execute()
        {
            form.ShowAnimatedCommandForm(this);
            try
            {
                foreach (string name in commandNames)
                    await form.GetCommand(name).Execute();
            }
            finally
            {
                form.HideAnimatedCommandForm(this);
            }
        }

        /// <summary>
        /// Runs the sequence if there is one; a failure is logged with the given message and shown
        /// on the form's status bar instead of being thrown.
        /// </summary>
        public static async Task TryExecute(CommandSequence sequence, IWorkflowForm form, string errorMessage)
        {
            if (sequence == null)
                return;
            try
            {
                await sequence.Execute();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = errorMessage + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = form });
                form.SetAnimation(AnimationType.Error);
                form.SetHint(StringManager.GetSysString("commands_completed_with_errors"), e);
            }
        }
    }
}

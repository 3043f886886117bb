/*
 * Links a named condition to a command sequence. The constructor records the condition's value at
 * load time, and each Change event compares the new value with the last one seen.
 */
using System;
using System.Xml;
using Common;
using WorkflowForms.Conditions;

namespace WorkflowForms
{
    /// <summary>
    /// Runs its Commands each time its condition turns true; the value the condition has when the
    /// form loads runs nothing.
    /// </summary>
    public class Execution
    {
        private readonly IWorkflowForm form;
        private readonly ICondition condition;
        private readonly CommandSequence commands;
        private bool lastValue;

        public Execution(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            this.condition = form.GetCondition(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Condition"));
            this.commands = XmlParser.GetCommands(this, form, node, "Commands", true, null);
            this.lastValue = this.condition.GetValue();
            this.condition.Change += ConditionChangeHandler;
        }

        private void ConditionChangeHandler(object sender, EventArgs e)
        {
            bool value = this.condition.GetValue();
            // false→true runs the commands, true→true does not, and true→false only resets, so a
            // later true runs them again.
            bool turnedTrue = value && !this.lastValue;
            // Updated before the commands run, so a Change raised while they execute is compared
            // against the new value.
            this.lastValue = value;
            if (turnedTrue)
                CommandSequence.TryExecute(this.commands, this.form, StringManager.GetLogString("command_executing_error"));
        }
    }
}

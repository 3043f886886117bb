/*
 * Reads one assignment rule from an XML node, resolves its target control and its optional
 * condition through the form, applies it once in the constructor, then attaches the same handler
 * to the value binding and to the condition. The first Apply runs unguarded, so its failure
 * escapes the constructor; later applies come from change events and are caught and logged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Common;
using WorkflowForms.Conditions;
using WorkflowForms.Controls;
using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;

namespace WorkflowForms
{
    /// <summary>
    /// Assigns the value of its Value binding to a property of an object (or of the form when no
    /// Object is named) while its condition holds (always when it has none): at once and again on
    /// every change of the value or the condition.
    /// </summary>
    public class Appropriation
    {
        private const string VALUE_ELEMENT = "Value";

        private readonly IWorkflowForm form;
        private readonly string objectName;
        private readonly IControl control;
        private readonly string propertyName;
        private readonly ICondition condition;
        private readonly IDataBinding value;

        public Appropriation(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            this.objectName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Object", null);
            this.propertyName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Property");
            string conditionName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Condition", null);

            // A null objectName leaves control null, which Apply reads as the signal to set the
            // property on the form.
            if (this.objectName != null)
                this.control = form.GetControl(this.objectName);
            if (conditionName != null)
                this.condition = form.GetCondition(conditionName);
            this.value = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), VALUE_ELEMENT, this.propertyName, null);
            // A missing Value element gives null here, which becomes an InvalidXmlException naming
            // the element and the node's XML.
            if (this.value == null)
                throw new InvalidXmlException(string.Format(StringManager.GetLogString("element_not_found"), VALUE_ELEMENT, Logger.IndentXml(node.OuterXml)));

            // Apply runs before any handler is attached, so if this first call throws,
            // construction stops with no subscriptions left behind.
            Apply();
            this.value.Change += ChangeHandler;
            if (this.condition != null)
                this.condition.Change += ChangeHandler;
        }

        private void Apply()
        {
            // A false condition only skips the assignment; the target keeps whatever value it last
            // got.
            if (this.condition != null && !this.condition.GetValue())
                return;
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "Value", this.value.GetValue() } };
            if (this.control != null)
                this.control.SetProperty(this.propertyName, parameters);
            else
                this.form.SetProperty(this.propertyName, parameters);
        }

        private void ChangeHandler(object sender, EventArgs e)
        {
            try
            {
                Apply();
            }
            catch (Exception exc)
            {
                // Failures in event handlers are logged rather than thrown; objectName is null in
                // the message when the target is the form.
                Logger.Write(new LogEntry
                {
                    Message = string.Format(StringManager.GetLogString("object_field_set_error"),
                        this.value.GetStringValue(), this.propertyName, this.objectName, GetType().Name, exc.ToPrettyString()),
                    Severity = EventLogEntryType.Error,
                    Form = this.form
                });
            }
        }
    }
}

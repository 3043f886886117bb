/*
 * Each checking watches one object. An Empty checking listens to the object's property changes and
 * reacts only to Value; any other checking listens to its named condition. Update compares the
 * failed state with the event args last handed to the object, adding a new one when failure starts
 * and removing that same instance when it ends, so the object never gets this checking twice in a
 * row.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using WorkflowForms.Conditions;
using WorkflowForms.Controls;
using WorkflowForms.DataBindings;

namespace WorkflowForms
{
    /// <summary>
    /// Marks an object whose value fails a check: Type "Empty" fires while the object's Value is
    /// empty, any other type while its condition holds. The object shows the Message and tells
    /// the form, which counts fired checkings per Group.
    /// </summary>
    public class Checking
    {
        private const string VALUE_PROPERTY = "Value";

        private readonly IControl control;
        private readonly ICondition condition;
        private readonly string groupName;
        private readonly IDataBinding message;
        private CheckingEventArgs fired;

        public Checking(IWorkflowForm form, XmlNode node)
        {
            string objectName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Object");
            this.control = form.GetControl(objectName);
            this.groupName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Group", null);
            this.message = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), "Message", objectName, null);

            // Type is compared ignoring case; a missing Type takes the condition branch, where
            // Condition is required.
            if (string.Equals(XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Type", null), "Empty", StringComparison.OrdinalIgnoreCase))
                this.control.PropertyChange += ControlPropertyChangeHandler;
            else
            {
                this.condition = form.GetCondition(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Condition"));
                this.condition.Change += (sender, e) => Update();
            }
            // This initial Update registers the checking at once if the object already fails at
            // load.
            Update();
        }

        private bool IsFailed()
        {
            if (this.condition != null)
                return this.condition.GetValue();
            // Value is read with an empty parameter dictionary and turned into text; a null value
            // or an empty string counts as failed.
            return string.IsNullOrEmpty(ValueConverter.GetStringValue(this.control.GetProperty(VALUE_PROPERTY, new Dictionary<string, object>())));
        }

        private void Update()
        {
            bool failed = IsFailed();
            if (failed && this.fired == null)
            {
                // Group and message text are taken at the moment of firing, so a later change of
                // the message is not shown until the checking clears and fires again.
                this.fired = new CheckingEventArgs(this.groupName, this.message?.GetStringValue());
                this.control.AddChecking(this.fired);
            }
            else if (!failed && this.fired != null)
            {
                CheckingEventArgs removed = this.fired;
                // Clearing the field before RemoveChecking means any Update reached during the
                // removal already treats this checking as removed.
                this.fired = null;
                this.control.RemoveChecking(removed);
            }
        }

        private void ControlPropertyChangeHandler(IPropertied sender, string propertyName)
        {
            if (propertyName == VALUE_PROPERTY)
                Update();
        }
    }
}

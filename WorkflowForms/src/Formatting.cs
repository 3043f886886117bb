using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Common;
using WorkflowForms.Conditions;
using WorkflowForms.Controls;
using WorkflowForms.DataBindings;

namespace WorkflowForms
{
    /// <summary>
    /// While its condition holds, gives properties of an object (or of the form when no Object is
    /// named) the values of its child elements, one data binding per property named by the
    /// element (e.g. ForeColor, BackColor, FontStyle); when the condition stops holding, the
    /// values they had before come back.
    /// </summary>
    public class Formatting
    {
        private readonly IWorkflowForm form;
        private readonly string objectName;
        private readonly IControl control;
        private readonly ICondition condition;
        private readonly Dictionary<string, IDataBinding> properties = new Dictionary<string, IDataBinding>();
        private Dictionary<string, object> savedValues;

        public Formatting(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            this.objectName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Object", null);
            this.condition = form.GetCondition(XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Condition"));
            if (this.objectName != null)
                this.control = form.GetControl(this.objectName);

            DataBindingProvider provider = new DataBindingProvider();
            foreach (XmlNode propertyNode in node.ChildNodes.OfType<XmlElement>())
            {
                IDataBinding binding = XmlParser.GetElementDataBinding(this, form, node, provider, propertyNode.Name, this.objectName, null);
                this.properties[propertyNode.Name] = binding;
                binding.Change += ChangeHandler;
            }

            Update();
            this.condition.Change += ChangeHandler;
        }

        private void Update()
        {
            if (this.condition.GetValue())
            {
                if (this.savedValues == null)
                    this.savedValues = this.properties.Keys.ToDictionary(p => p, p => GetProperty(p));
                foreach (KeyValuePair<string, IDataBinding> property in this.properties)
                    SetProperty(property.Key, property.Value.GetValue());
            }
            else if (this.savedValues != null)
            {
                // A value the form has no name for (as a colour not declared in the XML) cannot be
                // set back by name, so the formatted value stays.
                foreach (KeyValuePair<string, object> property in this.savedValues.Where(p => p.Value != null))
                    SetProperty(property.Key, property.Value);
                this.savedValues = null;
            }
        }

        private object GetProperty(string propertyName)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return this.control != null ? this.control.GetProperty(propertyName, parameters) : this.form.GetProperty(propertyName, parameters);
        }

        private void SetProperty(string propertyName, object value)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "Value", value } };
            if (this.control != null)
                this.control.SetProperty(propertyName, parameters);
            else
                this.form.SetProperty(propertyName, parameters);
        }

        private void ChangeHandler(object sender, EventArgs e)
        {
            try
            {
                Update();
            }
            catch (Exception exc)
            {
                Logger.Write(new LogEntry
                {
                    Message = string.Format(StringManager.GetLogString("object_field_set_error"),
                        string.Empty, string.Join(", ", this.properties.Keys), this.objectName, GetType().Name, exc.ToPrettyString()),
                    Severity = EventLogEntryType.Error,
                    Form = this.form
                });
            }
        }
    }
}

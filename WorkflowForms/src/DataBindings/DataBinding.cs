/*
 * Turns the attributes of one XML element into a readable, observable value. The constructor takes
 * the first source attribute present, in the order of SOURCE_ATTRIBUTES. It resolves the named
 * parameter, control, data connection, condition or form member and subscribes to that source's
 * change event. It then stores a delegate that GetValue calls to read the current value. Source
 * changes come back out as Change, guarded by the form's ChangeFactory. Create builds bindings
 * through DataBindingProvider, which adds Source to the owner's dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Common;
using WorkflowForms.Conditions;
using WorkflowForms.Exceptions;

namespace WorkflowForms.DataBindings
{
    /// <summary>
    /// A value given by the attributes of an XML element (see FORMS.md): a constant (Value), a
    /// parameter (Parameter), an object's property (Object, Property), a data connection's
    /// property (DataConnection, Property), a condition (Condition), an access point
    /// (AccessPoint), a localized text (Text) or a property of the form (FormProperty). The
    /// source is looked up once, when the binding is created.
    /// </summary>
    public class DataBinding : IDataBinding
    {
        private const string VALUE_ATTRIBUTE = "Value";
        private const string PARAMETER_ATTRIBUTE = "Parameter";
        private const string OBJECT_ATTRIBUTE = "Object";
        private const string PROPERTY_ATTRIBUTE = "Property";
        private const string DATA_CONNECTION_ATTRIBUTE = "DataConnection";
        private const string CONDITION_ATTRIBUTE = "Condition";
        private const string ACCESS_POINT_ATTRIBUTE = "AccessPoint";
        private const string TEXT_ATTRIBUTE = "Text";
        private const string FORM_PROPERTY_ATTRIBUTE = "FormProperty";
        /// <summary>
        /// The order matters: when an element carries more than one of these attributes, the
        /// earlier one wins. For example, Value="x" together with Parameter="p" gives a constant
        /// "x".
        /// </summary>
        private static readonly string[] SOURCE_ATTRIBUTES = { VALUE_ATTRIBUTE, PARAMETER_ATTRIBUTE, OBJECT_ATTRIBUTE, DATA_CONNECTION_ATTRIBUTE,
            CONDITION_ATTRIBUTE, ACCESS_POINT_ATTRIBUTE, TEXT_ATTRIBUTE, FORM_PROPERTY_ATTRIBUTE };

        private readonly IWorkflowForm form;
        /// <summary>
        /// Set by exactly one branch of the constructor's switch and called on every GetValue, so
        /// the value is read fresh from the source each time.
        /// </summary>
        private readonly Func<object> getValue;
        /// <summary>
        /// The property read from an Object, DataConnection or form source, and the name that
        /// SourcePropertyChange compares incoming changes against.
        /// </summary>
        private readonly string propertyName;

        public event EventHandler Change;

        /// <summary>
        /// The parameter, object, data connection or condition read, or null for the other kinds.
        /// </summary>
        internal object Source { get; }

        internal DataBinding(XmlNode node, IWorkflowForm form)
        {
            this.form = form;
            // One dictionary per binding, captured by the GetProperty lambdas below, so every read
            // of this binding passes the same instance.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Attributes is null for nodes that are not elements. The null-conditional then leaves
            // sourceAttribute null, and the switch falls to the throwing default.
            string sourceAttribute = SOURCE_ATTRIBUTES.FirstOrDefault(a => node.Attributes?[a] != null);
            string sourceName = sourceAttribute != null ? node.Attributes[sourceAttribute].Value : null;
            // When Property is absent, "Value" is passed as the fallback. So Object="grid1" alone
            // reads grid1's "Value" property.
            propertyName = XmlParser.GetAttributeValue<string>(form, node, string.Empty, PROPERTY_ATTRIBUTE, VALUE_ATTRIBUTE);

            switch (sourceAttribute)
            {
                case VALUE_ATTRIBUTE:
                    // A constant has no event to listen to, so Change is never raised for it; the
                    // same holds for Text.
                    getValue = () => sourceName;
                    break;
                case PARAMETER_ATTRIBUTE:
                    IParameter parameter = form.GetParameter(sourceName);
                    // The parameter itself, with a null property name, is the key given to
                    // ChangeFactory.
                    parameter.Change += (sender, e) => OnSourceChange(parameter, null);
                    getValue = parameter.GetValue;
                    Source = parameter;
                    break;
                case OBJECT_ATTRIBUTE:
                    Controls.IControl control = form.GetControl(sourceName);
                    // Every property change of the control arrives here; SourcePropertyChange
                    // passes on only the one named by propertyName.
                    control.PropertyChange += SourcePropertyChange;
                    getValue = () => control.GetProperty(propertyName, parameters);
                    Source = control;
                    break;
                case DATA_CONNECTION_ATTRIBUTE:
                    IGetDataConnection dataConnection = form.GetDataConnection(sourceName);
                    dataConnection.PropertyChange += SourcePropertyChange;
                    getValue = () => dataConnection.GetProperty(propertyName, parameters);
                    Source = dataConnection;
                    break;
                case CONDITION_ATTRIBUTE:
                    ICondition condition = form.GetCondition(sourceName);
                    condition.Change += (sender, e) => OnSourceChange(condition, null);
                    getValue = () => condition.GetValue();
                    Source = condition;
                    break;
                case ACCESS_POINT_ATTRIBUTE:
                    // The access point name is compared with ordinal ==, which is case-sensitive,
                    // unlike the case-insensitive match in SourcePropertyChange.
                    form.AccessPointChange += (dc, name) => { if (name == sourceName) OnSourceChange(dc, name); };
                    getValue = () => form.GetAccessPointValue(sourceName);
                    break;
                case TEXT_ATTRIBUTE:
                    getValue = () => form.GetLocalizedText(sourceName);
                    break;
                case FORM_PROPERTY_ATTRIBUTE:
                    // The FormProperty value names the property itself, so propertyName is
                    // overwritten. This lets SourcePropertyChange match the form's changes of that
                    // property.
                    propertyName = sourceName;
                    form.PropertyChange += SourcePropertyChange;
                    getValue = () => form.GetProperty(sourceName, parameters);
                    break;
                default:
                    // No known source attribute was found. The message lists all the allowed
                    // attributes and includes the element's indented XML.
                    throw new InvalidXmlException(string.Format(StringManager.GetLogString("attribute_not_set"), string.Join(", ", SOURCE_ATTRIBUTES), node.Name)
                        + Environment.NewLine + Logger.IndentXml(node.OuterXml));
            }
        }

        public static IDataBinding Create(object owner, XmlNode node, IWorkflowForm form)
        {
            // If owner implements IDependable, the provider adds the resolved Source to its
            // Dependencies, unless Source is the owner itself.
            return new DataBindingProvider().Create(owner, node, form, owner as IDependable);
        }

        /// <summary>
        /// Whether the element names a source, so that it can be read as a data binding.
        /// </summary>
        public static bool HasSource(XmlNode node)
        {
            // Uses the same test as the constructor, so a true result means the constructor will
            // not reach its throwing default branch.
            return SOURCE_ATTRIBUTES.Any(a => node.Attributes?[a] != null);
        }

        private void SourcePropertyChange(IPropertied sender, string changedPropertyName)
        {
            // Example: Property="text" matches a change reported as "Text".
            if (string.Equals(changedPropertyName, propertyName, StringComparison.OrdinalIgnoreCase))
                OnSourceChange(sender, changedPropertyName);
        }

        /// <summary>
        /// A change that comes back to this binding while it is still being passed on is dropped.
        /// </summary>
        private void OnSourceChange(object source, string changedPropertyName)
        {
            // Begin returns false while the same source and property pair is still being passed
            // on. This stops a loop of bindings that feed each other.
            if (!form.ChangeFactory.Begin(source, changedPropertyName))
                return;
            try
            {
                Change?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // Runs even when a Change handler throws. Otherwise the pair would stay in
                // ChangeFactory, and every later change of this source would be dropped.
                form.ChangeFactory.End(source, changedPropertyName);
            }
        }

        public object GetValue()
        {
            return getValue();
        }

        public bool GetBoolValue()
        {
            return ValueConverter.GetBoolValue(GetValue());
        }

        public object[][] GetMatrixValue()
        {
            return ValueConverter.GetMatrixValue(GetValue());
        }

        public string GetNullableStringValue()
        {
            return ValueConverter.GetNullableStringValue(GetValue());
        }

        public string GetStringValue(string defaultValue = null)
        {
            // A null default selects the converter's single-argument overload, so the converter
            // decides the result for a missing value.
            return defaultValue == null ? ValueConverter.GetStringValue(GetValue()) : ValueConverter.GetStringValue(GetValue(), defaultValue);
        }
    }
}

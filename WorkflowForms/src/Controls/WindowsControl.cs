using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Common;
using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;
using WorkflowForms.Validation;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// Base of the objects built on a Windows control. It serves the properties every object has:
    /// Name (read only), Value, ValueChanged, Visible, Left, Top, Width, Height, BackColor,
    /// ForeColor (colour names of the form) and FontStyle (a font style name of the form). Names
    /// match case-insensitively. In the object's XML each of them except Name and ValueChanged may
    /// be a child element holding a data binding (as &lt;Visible .../&gt;); the object then takes
    /// the binding's value when it loads and again whenever the binding changes.
    /// </summary>
    public abstract class WindowsControl : IControl
    {
        #region Constants

        private const string VALUE_PARAMETER = "Value";
        private const string NAME = "Name";
        private const string VALUE = "Value";
        private const string VALUE_CHANGED = "ValueChanged";
        private const string VISIBLE = "Visible";
        private const string LEFT = "Left";
        private const string TOP = "Top";
        private const string WIDTH = "Width";
        private const string HEIGHT = "Height";
        private const string BACK_COLOR = "BackColor";
        private const string FORE_COLOR = "ForeColor";
        private const string FONT_STYLE = "FontStyle";

        /// <summary>
        /// The properties that can be bound in the XML and set by name.
        /// </summary>
        private static readonly string[] PROPERTIES = { VALUE, VISIBLE, LEFT, TOP, WIDTH, HEIGHT, BACK_COLOR, FORE_COLOR, FONT_STYLE };

        #endregion Constants

        #region Fields

        protected string name;
        protected IWorkflowForm form;
        private object value;
        private bool changed;
        private bool initialized;
        private readonly List<string> heldChanges = new List<string>();
        private readonly List<CheckingEventArgs> checkings = new List<CheckingEventArgs>();
        private AbstractValidation validation;

        #endregion Fields

        #region Events

        public event PropertyChangeHandler PropertyChange;
        public event EventHandler<CheckingEventArgs> CheckingAdded;
        public event EventHandler<CheckingEventArgs> CheckingRemoved;

        #endregion Events

        #region Properties

        /// <summary>
        /// The Windows control the object shows; it must exist before InternalInit of this class
        /// runs.
        /// </summary>
        protected abstract System.Windows.Forms.Control Control { get; }

        public string Name
        {
            get { return this.name; }
        }

        public IWorkflowForm Form
        {
            get { return this.form; }
        }

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public bool ChangeForm { get; set; }

        public System.Windows.Forms.Control GetWindowsControl
        {
            get { return this.Control; }
        }

        public bool Visible
        {
            get { return this.Control.Visible; }
            set
            {
                this.Control.Visible = value;
                this.OnPropertyChange(VISIBLE);
            }
        }

        /// <summary>
        /// The base keeps the value and calls UpdateValue to show it.
        /// </summary>
        public virtual object Value
        {
            get { return this.GetInternalValue(); }
            set
            {
                this.value = value;
                this.UpdateValue();
            }
        }

        #endregion Properties

        #region Methods

        protected WindowsControl(IWorkflowForm form, XmlNode node)
        {
            this.form = form;
            this.name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME);
        }

        public void Init(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
        {
            this.InternalInit(node, form, parentControl, parentWindowsControl);
            this.initialized = true;
        }

        /// <summary>
        /// Names the Windows control after the object. A derived object builds its Windows control
        /// before calling this, then loads the properties and adds the control to
        /// parentWindowsControl itself.
        /// </summary>
        protected virtual void InternalInit(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
        {
            this.Control.Name = this.name;
        }

        /// <summary>
        /// Applies the bound common properties found in the node to the given Windows control
        /// (Value to the object itself) and follows their bindings.
        /// </summary>
        protected void LoadProperties(IWorkflowForm form, XmlNode node, System.Windows.Forms.Control control)
        {
            foreach (string property in PROPERTIES)
            {
                XmlNode propertyNode = node[property];
                if (propertyNode == null)
                    continue;
                try
                {
                    IDataBinding dataBinding = DataBinding.Create(this, propertyNode, form);
                    this.ApplyProperty(property, dataBinding.GetValue(), control);
                    dataBinding.Change += (sender, args) => this.DataBindingChange(dataBinding, property, control);
                }
                catch (Exception exc)
                {
                    throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), property, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(propertyNode.OuterXml), exc);
                }
            }
        }

        /// <summary>
        /// Errors raised while a binding changes are logged, so one bad value does not bring down
        /// the form.
        /// </summary>
        private void DataBindingChange(IDataBinding dataBinding, string property, System.Windows.Forms.Control control)
        {
            try
            {
                this.ApplyProperty(property, dataBinding.GetValue(), control);
                this.OnPropertyChange(property);
            }
            catch (Exception exc)
            {
                Logger.Write(new LogEntry
                {
                    Message = string.Format(StringManager.GetLogString("object_field_set_error"),
                            dataBinding.GetStringValue(), property, this.name, this.GetType().Name, exc.ToPrettyString()),
                    Severity = EventLogEntryType.Error,
                    Form = this.Form
                });
            }
        }

        private void ApplyProperty(string property, object value, System.Windows.Forms.Control control)
        {
            switch (property)
            {
                case VALUE:
                    this.Value = value;
                    break;
                case VISIBLE:
                    control.Visible = ValueConverter.GetBoolValue(value);
                    break;
                case LEFT:
                    control.Left = ValueConverter.GetIntValue(value);
                    break;
                case TOP:
                    control.Top = ValueConverter.GetIntValue(value);
                    break;
                case WIDTH:
                    control.Width = ValueConverter.GetIntValue(value);
                    break;
                case HEIGHT:
                    control.Height = ValueConverter.GetIntValue(value);
                    break;
                case BACK_COLOR:
                    control.BackColor = this.form.GetColor(ValueConverter.GetStringValue(value));
                    break;
                case FORE_COLOR:
                    control.ForeColor = this.form.GetColor(ValueConverter.GetStringValue(value));
                    break;
                case FONT_STYLE:
                    control.Font = this.form.GetFont(ValueConverter.GetStringValue(value)).Font;
                    break;
            }
        }

        public virtual object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(NAME, StringComparison.OrdinalIgnoreCase))
                return this.name;
            if (propertyName.Equals(VALUE_CHANGED, StringComparison.OrdinalIgnoreCase))
                return this.changed;
            switch (PROPERTIES.FirstOrDefault(p => p.Equals(propertyName, StringComparison.OrdinalIgnoreCase)))
            {
                case VALUE:
                    return this.Value;
                case VISIBLE:
                    return this.Visible;
                case LEFT:
                    return this.Control.Left;
                case TOP:
                    return this.Control.Top;
                case WIDTH:
                    return this.Control.Width;
                case HEIGHT:
                    return this.Control.Height;
                case BACK_COLOR:
                    return this.form.GetColorName(this.Control.BackColor);
                case FORE_COLOR:
                    return this.form.GetColorName(this.Control.ForeColor);
                case FONT_STYLE:
                    return this.form.GetFontName(this.Control.Font);
                default:
                    throw new Exception(string.Format(StringManager.GetLogString("object_get_property_not_exists"), propertyName, this.name));
            }
        }

        /// <summary>
        /// Every property takes its new value from the "Value" parameter.
        /// </summary>
        public virtual void SetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            if (propertyName.Equals(VALUE_CHANGED, StringComparison.OrdinalIgnoreCase))
            {
                this.CheckPropertyParameter(propertyName, VALUE_PARAMETER, parameters);
                this.SetChanged(ValueConverter.GetBoolValue(parameters[VALUE_PARAMETER]));
                return;
            }
            string property = PROPERTIES.FirstOrDefault(p => p.Equals(propertyName, StringComparison.OrdinalIgnoreCase));
            if (property == null)
                throw new Exception(string.Format(StringManager.GetLogString("object_set_property_not_exists"), propertyName, this.name));

            this.CheckPropertyParameter(propertyName, VALUE_PARAMETER, parameters);
            this.ApplyProperty(property, parameters[VALUE_PARAMETER], this.Control);
            this.OnPropertyChange(property);
        }

        protected void CheckPropertyParameter(string propertyName, string parameterName, Dictionary<string, object> parameters)
        {
            if (!parameters.ContainsKey(parameterName))
                throw new Exception(string.Format(StringManager.GetLogString("object_property_parameter_not_found"), parameterName, propertyName, this.name));
        }

        protected object GetInternalValue()
        {
            return this.value;
        }

        /// <summary>
        /// Shows Value on the Windows control; the base has nothing to show it on.
        /// </summary>
        protected virtual void UpdateValue()
        {
        }

        /// <summary>
        /// Until the object is initialized the change is held back (once per property) and raised
        /// by SendPropertiesChanges.
        /// </summary>
        protected void OnPropertyChange(string propertyName)
        {
            if (!this.initialized)
            {
                if (!this.heldChanges.Contains(propertyName))
                    this.heldChanges.Add(propertyName);
                return;
            }
            this.PropertyChange?.Invoke(this, propertyName);
        }

        public void SendPropertiesChanges(IWorkflowForm form)
        {
            string[] changes = this.heldChanges.ToArray();
            this.heldChanges.Clear();
            foreach (string propertyName in changes)
                this.PropertyChange?.Invoke(this, propertyName);
        }

        public void OnChange()
        {
            foreach (string propertyName in PROPERTIES)
                this.PropertyChange?.Invoke(this, propertyName);
        }

        public void SetChanged(bool changed)
        {
            if (this.changed != changed)
            {
                this.changed = changed;
                this.OnPropertyChange(VALUE_CHANGED);
            }
        }

        public void AddChecking(CheckingEventArgs checking)
        {
            this.checkings.Add(checking);
            this.ShowChecking();
            this.CheckingAdded?.Invoke(this, checking);
        }

        /// <summary>
        /// A checking that was not added is ignored, so the form's count of fired checkings stays
        /// right.
        /// </summary>
        public void RemoveChecking(CheckingEventArgs checking)
        {
            if (this.checkings.Remove(checking))
            {
                this.ShowChecking();
                this.CheckingRemoved?.Invoke(this, checking);
            }
        }

        /// <summary>
        /// The mark is made on the first fired checking; it shows the messages of all fired
        /// checkings, one a line, and hides with the last of them.
        /// </summary>
        private void ShowChecking()
        {
            if (this.checkings.Count == 0)
            {
                if (this.validation != null)
                    this.validation.Visible = false;
                return;
            }
            if (this.validation == null)
                this.validation = this.form.GetValidation(this.Control);
            this.validation.Mark(string.Join(Environment.NewLine, this.checkings.Select(c => c.Message).Where(m => !string.IsNullOrEmpty(m))));
        }

        #endregion Methods
    }
}

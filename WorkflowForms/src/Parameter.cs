using System;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms
{
    /// <summary>
    /// A named value of a form. One given by the caller is ready at once; one declared in the XML
    /// takes its value from the data binding of its node (none: null) and follows it, until
    /// SetValue gives it another.
    /// </summary>
    public class Parameter : AbstarctDependable, IParameter
    {
        private const string NAME_ATTRIBUTE = "Name";

        private readonly string name;
        private object value;
        private IDataBinding dataBinding;
        private bool initialized;

        public event EventHandler Change;

        public Parameter(IWorkflowForm form, string name, object value)
        {
            this.name = name;
            this.value = value;
            this.initialized = true;
        }

        public Parameter(IWorkflowForm form, XmlNode node)
        {
            this.name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ATTRIBUTE);
        }

        public bool IsInitialized
        {
            get { return this.initialized; }
        }

        public void Init(IDependable owner, XmlNode node, IWorkflowForm form, DataBindingProvider provider)
        {
            if (DataBinding.HasSource(node))
            {
                this.dataBinding = provider.Create(this, node, form, this);
                this.value = this.dataBinding.GetValue();
                this.dataBinding.Change += DataBindingChange;
            }
            owner.Dependencies.Add(this);
            this.initialized = true;
        }

        private void DataBindingChange(object sender, EventArgs e)
        {
            SetValue(this.dataBinding.GetValue());
        }

        public void OnChange()
        {
            Change?.Invoke(this, EventArgs.Empty);
        }

        public string GetName()
        {
            return this.name;
        }

        public object GetValue()
        {
            return this.value;
        }

        public void SetValue(object value)
        {
            this.value = value;
            OnChange();
        }
    }
}

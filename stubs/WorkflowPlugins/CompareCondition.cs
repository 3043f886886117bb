// Stand-in for an outside condition plug-in: compares two bound values.
using System;
using System.Globalization;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Conditions
{
    /// <summary>
    /// XML: Operation (Equal, NotEqual, Greater, Less; Equal by default) and the elements Left and
    /// Right with data bindings. Values that both read as numbers are compared as numbers, others
    /// as text.
    /// </summary>
    public class CompareCondition : ICondition
    {
        private IDataBinding left;
        private IDataBinding right;
        private string operation;
        private bool initialized;

        public event EventHandler Change;

        public CompareCondition(IWorkflowForm form, XmlNode node)
        {
        }

        public bool IsInitialized => this.initialized;

        public void Init(XmlNode node, IWorkflowForm form)
        {
            this.operation = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Operation", "Equal");
            DataBindingProvider provider = new DataBindingProvider();
            this.left = XmlParser.GetElementDataBinding(this, form, node, provider, "Left", GetType().Name, null);
            this.right = XmlParser.GetElementDataBinding(this, form, node, provider, "Right", GetType().Name, null);
            this.left.Change += (sender, e) => OnChange();
            this.right.Change += (sender, e) => OnChange();
            this.initialized = true;
        }

        public void OnChange()
        {
            Change?.Invoke(this, EventArgs.Empty);
        }

        public bool GetValue()
        {
            string leftText = this.left.GetStringValue();
            string rightText = this.right.GetStringValue();
            int comparison = double.TryParse(leftText, NumberStyles.Float, CultureInfo.InvariantCulture, out double leftNumber)
                && double.TryParse(rightText, NumberStyles.Float, CultureInfo.InvariantCulture, out double rightNumber)
                ? leftNumber.CompareTo(rightNumber)
                : string.CompareOrdinal(leftText, rightText);

            switch (this.operation)
            {
                case "NotEqual": return comparison != 0;
                case "Greater": return comparison > 0;
                case "Less": return comparison < 0;
                default: return comparison == 0;
            }
        }
    }
}

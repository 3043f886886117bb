using System;
using System.Xml;
using WorkflowForms.DataBindings;

namespace WorkflowForms
{
    /// <summary>
    /// A named value of a form: given by the caller that opens the form or declared in its XML.
    /// </summary>
    public interface IParameter : IInitializableEntity
    {
        /// <summary>
        /// Reads the parameter's value binding from its node; the owner is the part that loads it.
        /// </summary>
        void Init(IDependable owner, XmlNode node, IWorkflowForm form, DataBindingProvider provider);

        /// <summary>
        /// Raises Change.
        /// </summary>
        void OnChange();
        string GetName();
        object GetValue();
        void SetValue(object value);
        event EventHandler Change;
    }
}

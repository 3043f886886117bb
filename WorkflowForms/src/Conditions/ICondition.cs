using System;
using System.Xml;

namespace WorkflowForms.Conditions
{
    /// <summary>
    /// A condition plug-in, created by Type and Assembly from Form/Conditions/Condition: a true or
    /// false value of the form's data that raises Change when it may have changed.
    /// </summary>
    public interface ICondition : IInitializableEntity
    {
        void Init(XmlNode node, IWorkflowForm form);

        /// <summary>
        /// Raises Change.
        /// </summary>
        void OnChange();
        bool GetValue();
        event EventHandler Change;
    }
}

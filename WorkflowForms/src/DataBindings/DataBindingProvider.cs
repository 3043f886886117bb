using System.Xml;

namespace WorkflowForms.DataBindings
{
    /// <summary>
    /// Creates the data bindings of one part of a form and records the sources they read among the
    /// part's dependencies, which orders the loading of data connections.
    /// </summary>
    public class DataBindingProvider
    {
        public IDataBinding Create(object owner, XmlNode node, IWorkflowForm form, IDependable dependable)
        {
            DataBinding binding = new DataBinding(node, form);
            if (dependable != null && binding.Source is IDependable source && source != dependable)
                dependable.Dependencies.Add(source);
            return binding;
        }
    }
}

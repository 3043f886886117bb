using System.Threading.Tasks;
using System.Xml;

namespace WorkflowForms
{
    /// <summary>
    /// A command plug-in, created by Type and Assembly from Form/Commands/Command and run by
    /// command sequences.
    /// </summary>
    public interface ICommand : IInitializableEntity
    {
        void Init(XmlNode node, IWorkflowForm form);

        Task Execute();
    }
}

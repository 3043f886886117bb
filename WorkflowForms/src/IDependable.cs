using System.Collections.Generic;

namespace WorkflowForms
{
    /// <summary>
    /// A part of a form that reads values of other parts; Dependencies holds the parts it reads.
    /// </summary>
    public interface IDependable
    {
        HashSet<IDependable> Dependencies { get; }
    }
}

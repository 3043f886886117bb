using System.Collections.Generic;

namespace WorkflowForms
{
    /// <summary>
    /// Base of the form parts that keep their own set of dependencies.
    /// </summary>
    public abstract class AbstarctDependable : IDependable
    {
        public HashSet<IDependable> Dependencies { get; } = new HashSet<IDependable>();
    }
}

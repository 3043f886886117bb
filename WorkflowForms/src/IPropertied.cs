using System.Collections.Generic;

namespace WorkflowForms
{
    /// <summary>
    /// A named part of a form whose properties can be read by name (forms, objects, menus, menu items).
    /// </summary>
    public interface IPropertied
    {
        string Name { get; }

        object GetProperty(string propertyName, Dictionary<string, object> parameters);
    }
}

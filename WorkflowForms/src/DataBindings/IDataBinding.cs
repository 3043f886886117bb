using System;

namespace WorkflowForms.DataBindings
{
    /// <summary>
    /// A value read from the XML: a constant or a link to a parameter, an object's property, a data
    /// connection's property, a condition, an access point, a localized text or a form property.
    /// Change is raised when the linked source changes.
    /// </summary>
    public interface IDataBinding
    {
        event EventHandler Change;

        object GetValue();
        bool GetBoolValue();
        object[][] GetMatrixValue();
        string GetNullableStringValue();
        string GetStringValue(string defaultValue = null);
    }
}

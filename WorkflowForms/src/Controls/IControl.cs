using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// An object (control) plug-in, created by Type and Assembly from Form/MyObjects/MyObject with
    /// the constructor (IWorkflowForm form, XmlNode node). GetProperty("Value") gives the value
    /// the user entered; "ValueChanged" tells whether it changed since the last SetChanged(false).
    /// </summary>
    public interface IControl : IPropertied, IInitializableEntity
    {
        void Init(XmlNode node, IWorkflowForm form, IControl parentControl, Control parentWindowsControl);

        /// <summary>
        /// Raises PropertyChange for the properties whose values the object holds.
        /// </summary>
        void OnChange();

        /// <summary>
        /// Raises the property changes held back while the object was initializing.
        /// </summary>
        void SendPropertiesChanges(IWorkflowForm form);

        /// <summary>
        /// Whether a change of the object's value marks the form as changed.
        /// </summary>
        bool ChangeForm { get; set; }

        event EventHandler<CheckingEventArgs> CheckingAdded;
        event EventHandler<CheckingEventArgs> CheckingRemoved;

        /// <summary>
        /// A checking fired on this object: the object shows the form's validation mark and the
        /// checking's message, and raises CheckingAdded with these arguments.
        /// </summary>
        void AddChecking(CheckingEventArgs checking);

        /// <summary>
        /// A checking added before stopped firing: its mark and message go, and CheckingRemoved is
        /// raised with the same arguments.
        /// </summary>
        void RemoveChecking(CheckingEventArgs checking);

        Control GetWindowsControl { get; }
        bool Visible { get; set; }
        void SetChanged(bool changed);
        event PropertyChangeHandler PropertyChange;
        void SetProperty(string propertyName, Dictionary<string, object> parameters);
    }
}

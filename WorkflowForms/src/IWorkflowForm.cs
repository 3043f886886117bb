using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FormObjects.Animation.Aliases;
using FormObjects.Tools;
using WorkflowForms.Conditions;
using WorkflowForms.Controls;
using WorkflowForms.Validation;

namespace WorkflowForms
{
    /// <summary>
    /// A loaded form as its parts see it: lookups of the other parts by name, its properties,
    /// colours and fonts, and its status bar.
    /// </summary>
    public interface IWorkflowForm
    {
        void Hide();
        event FormClosedEventHandler FormClosed;
        event EventHandler Activated;
        bool IsActive { get; }
        bool Visible { get; set; }
        bool IsPopup { get; }
        bool IsClosed { get; }
        void CloseForm(bool acceptClose, bool closeByParent);

        /// <summary>
        /// A relative path is taken from the folder of the form's file.
        /// </summary>
        string GetPath(string path);

        Xamarin.Forms.Color GetColor(string name);
        string GetColorName(Xamarin.Forms.Color color);
        FontStyle GetFont(string name);
        string GetFontName(Portation.Font font);

        object GetProperty(string propertyName, Dictionary<string, object> parameters);
        void SetProperty(string propertyName, Dictionary<string, object> parameters);
        event PropertyChangeHandler PropertyChange;

        IParameter TryGetParameter(string name);
        IParameter GetParameter(string name);
        IControl GetControl(string name);
        ICondition GetCondition(string name);
        ICommand GetCommand(string name);
        IGetDataConnection GetDataConnection(string name);
        ISetDataConnection GetSetDataConnection(string name);
        bool GetAccessPointValue(string name);
        event AccessPointChangeHandler AccessPointChange;
        string GetLocalizedText(string id);
        AbstractValidation GetValidation(Control control);

        ChangeFactory ChangeFactory { get; }

        void ShowAnimatedCommandForm(object sender);
        void HideAnimatedCommandForm(object sender);
        void SetAnimation(AnimationType type);
        void SetHint(string text, Exception e = null);
    }
}

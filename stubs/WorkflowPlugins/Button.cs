// Stand-in for an outside object plug-in: a button that runs its commands when tapped.
using System;
using System.Xml;
using Common;
using WorkflowForms.DataBindings;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// XML: the common object properties (WindowsControl), Text (the data binding of the caption)
    /// and ClickCommands (the commands a tap runs).
    /// </summary>
    public class Button : WindowsControl
    {
        private System.Windows.Forms.Button button;
        private IDataBinding text;
        private CommandSequence clickCommands;

        protected override System.Windows.Forms.Control Control
        {
            get { return this.button; }
        }

        public Button(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
        {
            this.button = new System.Windows.Forms.Button();
            base.InternalInit(node, form, parentControl, parentWindowsControl);
            base.LoadProperties(form, node, this.button);
            this.text = XmlParser.GetElementDataBinding(this, form, node, new DataBindingProvider(), "Text", this.name, null);
            if (this.text != null)
            {
                this.button.Text = this.text.GetStringValue();
                this.text.Change += (sender, e) => this.button.Text = this.text.GetStringValue();
            }
            this.clickCommands = XmlParser.GetCommands(this, form, node, "ClickCommands", false, null);
            this.button.Click += ButtonClick;
            parentWindowsControl.Controls.Add(this.button);
        }

        private async void ButtonClick(object sender, EventArgs e)
        {
            await CommandSequence.TryExecute(this.clickCommands, this.form, StringManager.GetLogString("command_executing_error"));
        }
    }
}

using System;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// A button of the form's status bar (the help-desk issue buttons). Visible, Text and Click
    /// are those of the wrapped Button, so setting StatusBarButton.Visible and Button.Visible is
    /// the same.
    /// </summary>
    public class StatusBarButton
    {
        public StatusBarButton(string text, int size)
        {
            this.Button = new System.Windows.Forms.Button
            {
                Text = text,
                Width = size,
                Height = size,
                // Hidden until the form shows it, because the help-desk server may be off.
                Visible = false
            };
        }

        public System.Windows.Forms.Button Button { get; }

        public bool Visible
        {
            get { return this.Button.Visible; }
            set { this.Button.Visible = value; }
        }

        public string Text
        {
            get { return this.Button.Text; }
            set { this.Button.Text = value; }
        }

        public event EventHandler Click
        {
            add { this.Button.Click += value; }
            remove { this.Button.Click -= value; }
        }
    }
}

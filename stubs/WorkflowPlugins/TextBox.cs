// Stand-in for an outside object plug-in: a text box whose Value is the text in it.
using System;
using System.Xml;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// XML: the common object properties (WindowsControl). Text typed in becomes the Value and
    /// marks the object changed; a Value set by the form shows in the box without marking it.
    /// </summary>
    public class TextBox : WindowsControl
    {
        private System.Windows.Forms.TextBox textBox;

        protected override System.Windows.Forms.Control Control
        {
            get { return this.textBox; }
        }

        public TextBox(IWorkflowForm form, XmlNode node) : base(form, node)
        {
        }

        protected override void InternalInit(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
        {
            this.textBox = new System.Windows.Forms.TextBox(false);
            base.InternalInit(node, form, parentControl, parentWindowsControl);
            base.LoadProperties(form, node, this.textBox);
            this.textBox.TextChanged += TextBoxTextChanged;
            parentWindowsControl.Controls.Add(this.textBox);
        }

        private void TextBoxTextChanged(object sender, EventArgs e)
        {
            if (this.textBox.Text == ValueConverter.GetStringValue(GetInternalValue()))
                return;
            base.Value = this.textBox.Text;
            OnPropertyChange("Value");
            SetChanged(true);
        }

        protected override void UpdateValue()
        {
            this.textBox.Text = ValueConverter.GetStringValue(GetInternalValue());
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace WorkflowForms.Validation
{
    /// <summary>
    /// The mark beside an object that fails a checking. Its Font and colour are those the hint
    /// beside the object takes, and the hint shows only while the mark is visible.
    /// </summary>
    public abstract class AbstractValidation : System.Windows.Forms.Control
    {
        protected AbstractValidation(System.Windows.Forms.Control control)
        {
            this.Target = control;
        }

        protected System.Windows.Forms.Control Target { get; }

        protected abstract ValidationType ValidationType { get; }

        /// <summary>
        /// Moves the mark beside the object, where the object is now.
        /// </summary>
        internal abstract void Place();

        /// <summary>
        /// Shows the mark and the message below the object. Without a parent of the object there
        /// is nowhere to show either, so nothing is shown.
        /// </summary>
        public void Mark(string message)
        {
            if (this.Target.Parent == null)
                return;
            if (this.Parent == null)
                this.Target.Parent.Controls.Add(this);
            Place();
            this.Visible = true;
            if (!string.IsNullOrEmpty(message))
                ToolTip.SetToolTip(this.Target, this, message, ContentAlignment.BottomLeft, this.ValidationType.ToString());
        }
    }
}

using System.Windows.Forms;

namespace WorkflowForms.Validation
{
    /// <summary>
    /// Makes the validation marks of a form, in the form's ValidationType.
    /// </summary>
    public abstract class ValidationFactory
    {
        /// <summary>
        /// A hidden mark beside the object, added to the object's parent (when it has one yet) so
        /// that a hint can be laid out beside both.
        /// </summary>
        public AbstractValidation Create(Control control)
        {
            AbstractValidation validation = CreateValidation(control);
            validation.Visible = false;
            control.Parent?.Controls.Add(validation);
            validation.Place();
            return validation;
        }

        protected abstract AbstractValidation CreateValidation(Control control);
    }
}

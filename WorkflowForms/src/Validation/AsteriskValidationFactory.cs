using System.Windows.Forms;

namespace WorkflowForms.Validation
{
    /// <summary>
    /// Marks an object with an asterisk right of it.
    /// </summary>
    public class AsteriskValidationFactory : ValidationFactory
    {
        public Portation.Font Font { get; set; }

        public Xamarin.Forms.Color ForeColor { get; set; }

        protected override AbstractValidation CreateValidation(Control control)
        {
            return new AsteriskValidation(control) { Font = this.Font, ForeColor = this.ForeColor };
        }
    }
}

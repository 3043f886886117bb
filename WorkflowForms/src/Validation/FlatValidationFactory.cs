using System.Windows.Forms;

namespace WorkflowForms.Validation
{
    /// <summary>
    /// Marks an object with a flat coloured bar along its left edge; the form sets Width and
    /// BackColor only when its XML gives FlatWidth and FlatColor.
    /// </summary>
    public class FlatValidationFactory : ValidationFactory
    {
        public int Width { get; set; } = 3;

        public Xamarin.Forms.Color BackColor { get; set; } = Xamarin.Forms.Color.Red;

        public Portation.Font Font { get; set; }

        protected override AbstractValidation CreateValidation(Control control)
        {
            return new FlatValidation(control) { Width = this.Width, BackColor = this.BackColor, Font = this.Font };
        }
    }
}

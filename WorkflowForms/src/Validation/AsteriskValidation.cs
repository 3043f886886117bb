/*
 * Shows a validation mark as a centred, top-aligned asterisk label; the label is the mark's view
 * and holds its font and text colour.
 */
namespace WorkflowForms.Validation
{
    /// <summary>
    /// An asterisk right of the object, as wide as the space the hint layout leaves for it.
    /// </summary>
    internal class AsteriskValidation : AbstractValidation
    {
        private const int ASTERISK_WIDTH = 20;
        private readonly Portation.CustomLabel label;

        public AsteriskValidation(System.Windows.Forms.Control control) : base(control)
        {
            this.label = new Portation.CustomLabel
            {
                Text = "*",
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start
            };
            InnerViews.Add(this.label);
        }

        public override Xamarin.Forms.View View => this.label;

        protected override Portation.Font FontInternal { get => this.label.Font; set => this.label.Font = value; }

        protected override Xamarin.Forms.Color ForeColorInternal { get => this.label.TextColor; set => this.label.TextColor = value; }

        protected override ValidationType ValidationType => ValidationType.Asterisk;

        /// <summary>
        /// The mark starts at the target's right edge and takes its top and height. A target at top
        /// 40, 30 high, gets a 20-wide asterisk from 40 to 70.
        /// </summary>
        internal override void Place()
        {
            this.Left = this.Target.Right;
            this.Top = this.Target.Top;
            this.Width = ASTERISK_WIDTH;
            this.Height = this.Target.Height;
        }
    }
}

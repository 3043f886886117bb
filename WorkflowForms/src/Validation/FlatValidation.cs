namespace WorkflowForms.Validation
{
    /// <summary>
    /// A bar of the factory's width and colour along the left edge of the object.
    /// </summary>
    internal class FlatValidation : AbstractValidation
    {
        private readonly Xamarin.Forms.BoxView bar;

        public FlatValidation(System.Windows.Forms.Control control) : base(control)
        {
            this.bar = new Xamarin.Forms.BoxView();
            InnerViews.Add(this.bar);
        }

        public override Xamarin.Forms.View View => this.bar;

        public override Xamarin.Forms.Color BackColor { get => this.bar.Color; set => this.bar.Color = value; }

        protected override ValidationType ValidationType => ValidationType.Flat;

        internal override void Place()
        {
            this.Left = this.Target.Left - this.Width;
            this.Top = this.Target.Top;
            this.Height = this.Target.Height;
        }
    }
}

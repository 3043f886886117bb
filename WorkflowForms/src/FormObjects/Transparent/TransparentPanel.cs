using Common;

namespace FormObjects.Transparent
{
    /// <summary>
    /// The lock panel a form lays over itself while a locking command runs: it takes the taps
    /// meant for the form's objects, and on request shows why the form does not respond.
    /// </summary>
    public class TransparentPanel : System.Windows.Forms.Control
    {
        private readonly Xamarin.Forms.Grid panel;
        private Xamarin.Forms.Label textLabel;

        public TransparentPanel()
        {
            this.panel = new Xamarin.Forms.Grid { BackgroundColor = Xamarin.Forms.Color.Transparent };
            // An empty tap handler keeps the taps on the panel, away from the objects under it.
            this.panel.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer());
            InnerViews.Add(this.panel);
        }

        public override Xamarin.Forms.View View => this.panel;

        /// <summary>
        /// Dims the form and shows the text; the text label is made on the first call.
        /// </summary>
        public void InitializePanelWithText()
        {
            if (this.textLabel == null)
            {
                this.textLabel = new Xamarin.Forms.Label
                {
                    HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    TextColor = Xamarin.Forms.Color.White
                };
                this.panel.Children.Add(this.textLabel);
            }
            this.textLabel.Text = StringManager.GetSysString("form_locked");
            this.textLabel.IsVisible = true;
            this.panel.BackgroundColor = Xamarin.Forms.Color.Black.MultiplyAlpha(0.5);
        }

        /// <summary>
        /// Hides the text and makes the panel clear again; the panel itself stays and keeps the
        /// form locked.
        /// </summary>
        public void HideTextPanel()
        {
            if (this.textLabel != null)
                this.textLabel.IsVisible = false;
            this.panel.BackgroundColor = Xamarin.Forms.Color.Transparent;
        }
    }
}

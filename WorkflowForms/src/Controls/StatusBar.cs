using System;
using FormObjects.Animation.Aliases;
using Portation.Customs;

namespace WorkflowForms.Controls
{
    /// <summary>
    /// The status bar at the foot of a form: the status text, the animation mark (a spinner while
    /// work runs, a tick when it is done, a cross on error; a tap on it shows the hint) and the
    /// two help-desk buttons.
    /// </summary>
    public class StatusBar : System.Windows.Forms.Control
    {
        private const int STATUS_BAR_HEIGHT = 30;
        private const string DONE_MARK = "\u2713";
        private const string ERROR_MARK = "\u2715";

        private readonly Xamarin.Forms.Grid grid;
        private readonly Xamarin.Forms.ActivityIndicator activityIndicator;
        private readonly Xamarin.Forms.Label animationLabel;
        private readonly Xamarin.Forms.Label textLabel;
        private AnimationType animationType = AnimationType.Empty;
        private bool formLocked;
        private string hint;

        public StatusBar()
        {
            this.activityIndicator = new Xamarin.Forms.ActivityIndicator { IsRunning = false, IsVisible = false };
            this.animationLabel = new Xamarin.Forms.Label
            {
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center
            };
            this.textLabel = new Xamarin.Forms.Label
            {
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                LineBreakMode = Xamarin.Forms.LineBreakMode.TailTruncation
            };
            this.IssueListButton = new StatusBarButton(string.Empty, STATUS_BAR_HEIGHT);
            this.IssueAddButton = new StatusBarButton("+", STATUS_BAR_HEIGHT);

            Xamarin.Forms.Grid animationCell = new Xamarin.Forms.Grid { WidthRequest = STATUS_BAR_HEIGHT };
            animationCell.Children.Add(this.activityIndicator);
            animationCell.Children.Add(this.animationLabel);
            // Phones have no mouse hover, so the hint of the mark is shown by a tap.
            animationCell.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer
            {
                Command = new Xamarin.Forms.Command(() =>
                {
                    if (!string.IsNullOrEmpty(this.hint))
                        Tooltip.Show(this.hint);
                })
            });

            this.grid = new Xamarin.Forms.Grid
            {
                HeightRequest = STATUS_BAR_HEIGHT,
                ColumnSpacing = 2,
                ColumnDefinitions =
                {
                    new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto },
                    new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Star },
                    new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto },
                    new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto }
                }
            };
            this.grid.Children.Add(animationCell, 0, 0);
            this.grid.Children.Add(this.textLabel, 1, 0);
            this.grid.Children.Add(this.IssueListButton.Button.View, 2, 0);
            this.grid.Children.Add(this.IssueAddButton.Button.View, 3, 0);
            InnerViews.Add(this.grid);

            this.Height = STATUS_BAR_HEIGHT;
            // Laid over the foot of the parent's client area across its whole width, wherever
            // the parent is; the form counts the bar's height into its client height.
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(this.grid, Xamarin.Forms.AbsoluteLayoutFlags.YProportional | Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(this.grid, new Xamarin.Forms.Rectangle(0, 1, 1, STATUS_BAR_HEIGHT));
        }

        public override Xamarin.Forms.View View => this.grid;

        public override string Text
        {
            get { return this.textLabel.Text; }
            set { this.textLabel.Text = value; }
        }

        public StatusBarButton IssueAddButton { get; }

        public StatusBarButton IssueListButton { get; }

        /// <summary>
        /// A one-shot lock: while it is set the form keeps the current mark and text when its
        /// waiting animation ends, and the form releases it at that point.
        /// </summary>
        public bool LockAnimation { get; set; }

        /// <summary>
        /// While the form is locked the spinner stays; the last type set shows once it is unlocked.
        /// </summary>
        public void SetAnimation(AnimationType type)
        {
            this.animationType = type;
            ShowAnimation();
        }

        public void SetLockAnimation(AnimationType type)
        {
            SetAnimation(type);
            this.LockAnimation = true;
        }

        public void SetLockFormAnimation()
        {
            this.formLocked = true;
            ShowAnimation();
        }

        public void UnLockFormAnimation()
        {
            this.formLocked = false;
            ShowAnimation();
        }

        public void SetHint(string text)
        {
            this.hint = text;
        }

        public void SetLockHint(string text)
        {
            SetHint(text);
            this.LockAnimation = true;
        }

        /// <summary>
        /// The type shown: Work while the form is locked.
        /// </summary>
        public AnimationType GetAnimationType()
        {
            return this.formLocked ? AnimationType.Work : this.animationType;
        }

        private void ShowAnimation()
        {
            AnimationType type = GetAnimationType();
            this.activityIndicator.IsRunning = type == AnimationType.Work;
            this.activityIndicator.IsVisible = type == AnimationType.Work;
            this.animationLabel.Text = type == AnimationType.Done ? DONE_MARK : type == AnimationType.Error ? ERROR_MARK : string.Empty;
            this.animationLabel.TextColor = type == AnimationType.Error ? Xamarin.Forms.Color.Red : Xamarin.Forms.Color.Green;
        }
    }
}

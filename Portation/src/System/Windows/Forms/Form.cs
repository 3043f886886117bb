/*
 * Builds a form as a page whose content is a grid, with a scroll view around an absolute-layout
 * client area and an activity indicator layered on top. Child controls land in the client area
 * because ViewChildren points there, while View returns the grid, so colour, visibility and bounds
 * act on the whole content. The page's events drive the form: appearing sets the static active
 * form, a back press runs FormClosing and then FormClosed, and a page size change raises Resize
 * and SizeChanged. The three scroll settings are merged into one orientation on the scroll view.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using View = Xamarin.Forms.View;

namespace System.Windows.Forms
{
    /// <summary>
    /// A form is a page: a ContentFormPage, or a PopupFormPage when built as a popup. The page
    /// holds a grid with the scrollable client area, where child controls go, and an activity
    /// indicator over it.
    /// </summary>
    public class Form : ScrollableControl
    {
        /// <summary>
        /// Static, so one active form is shared by the whole app and held until another form or
        /// null replaces it.
        /// </summary>
        private static Form activeForm;

        private readonly Grid root;
        private readonly ScrollView scrollView;
        private readonly AbsoluteLayout clientArea;
        private readonly ActivityIndicator activityIndicator;
        /// <summary>
        /// The scroll flags are kept here because the scroll view stores only the merged
        /// orientation.
        /// </summary>
        private bool autoScroll;
        private bool verticalScrollEnabled;
        private bool horisontalScrollEnabled;

        public Form(bool isPopup)
        {
            clientArea = new AbsoluteLayout();
            // Starts with no scrolling; the scroll properties change Orientation later through
            // UpdateScrollOrientation.
            scrollView = new ScrollView { Content = clientArea, Orientation = ScrollOrientation.Neither };
            activityIndicator = new ActivityIndicator
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // With no row or column set, both children share cell 0,0; the indicator, added last,
            // is drawn above the scroll view.
            root = new Grid { RowSpacing = 0, ColumnSpacing = 0, Children = { scrollView, activityIndicator } };

            IsPopup = isPopup;
            // The page kind is fixed here; changing IsPopup later does not swap the page.
            FormPage = isPopup ? (IFormPage)new PopupFormPage() : new ContentFormPage();
            FormPage.ContentPage.Content = root;
            // These handlers are never removed, so the page keeps a reference to the form while
            // the page exists.
            FormPage.BackButtonPressed += FormPageBackButtonPressed;
            FormPage.SizeChanged += FormPageSizeChanged;
            FormPage.Appearing += FormPageAppearing;
        }

        /// <summary>
        /// Control's Visible, Enabled, BackColor and bounds act on this grid rather than on the
        /// client area.
        /// </summary>
        public override View View => root;
        /// <summary>
        /// Controls.Add puts child views here, inside the scroll view, not into the grid.
        /// </summary>
        public override IList<View> ViewChildren => clientArea.Children;

        public IFormPage FormPage { get; }
        public Page Page => FormPage.ContentPage;
        public bool IsPopup { get; set; }

        public bool HasSystemPadding
        {
            get => FormPage.HasSystemPadding;
            set => FormPage.HasSystemPadding = value;
        }

        public bool HasKeyboardOffset
        {
            get => FormPage.HasKeyboardOffset;
            set => FormPage.HasKeyboardOffset = value;
        }

        /// <summary>
        /// The form's caption is the page title.
        /// </summary>
        public override string Text
        {
            // This bypasses Control.Text, so setting the caption does not raise TextChanged.
            get => Page.Title;
            set => Page.Title = value;
        }

        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                // The base setter colours the grid; the page behind it gets the same colour.
                Page.BackgroundColor = value;
            }
        }

        public double Opacity
        {
            get => Page.Opacity;
            set => Page.Opacity = value;
        }

        /// <summary>
        /// Size of the scrollable client area; until it is set, the page's usable size.
        /// </summary>
        public Xamarin.Forms.Size ClientSize
        {
            // A request below zero counts as unset, and each axis falls back on its own:
            // WidthRequest 300 with no height set gives (300, FormPage.Height).
            get => new Xamarin.Forms.Size(clientArea.WidthRequest >= 0 ? clientArea.WidthRequest : FormPage.Width,
                clientArea.HeightRequest >= 0 ? clientArea.HeightRequest : FormPage.Height);
            set
            {
                // Both axes are always written; a negative value makes the getter fall back to the
                // page size for that axis.
                clientArea.WidthRequest = value.Width;
                clientArea.HeightRequest = value.Height;
            }
        }

        public Xamarin.Forms.Size Size
        {
            // Uses Control's Width and Height, which describe the grid, not the client area; the
            // setter truncates, so 320.7 becomes 320.
            get => new Xamarin.Forms.Size(Width, Height);
            set
            {
                Width = (int)value.Width;
                Height = (int)value.Height;
            }
        }

        #region Scrolling

        /// <summary>
        /// AutoScroll scrolls both ways; otherwise each axis scrolls only when enabled.
        /// </summary>
        public override bool AutoScroll
        {
            get => autoScroll;
            set
            {
                autoScroll = value;
                UpdateScrollOrientation();
            }
        }

        public override bool VerticalScrollEnabled
        {
            get => verticalScrollEnabled;
            set
            {
                verticalScrollEnabled = value;
                UpdateScrollOrientation();
            }
        }

        public override bool HorisontalScrollEnabled
        {
            get => horisontalScrollEnabled;
            set
            {
                horisontalScrollEnabled = value;
                UpdateScrollOrientation();
            }
        }

        private void UpdateScrollOrientation()
        {
            // Example: AutoScroll false, vertical true, horizontal false gives Vertical;
            // AutoScroll true gives Both whatever the two flags are.
            bool vertical = autoScroll || verticalScrollEnabled;
            bool horizontal = autoScroll || horisontalScrollEnabled;
            scrollView.Orientation = vertical && horizontal ? ScrollOrientation.Both
                : vertical ? ScrollOrientation.Vertical
                : horizontal ? ScrollOrientation.Horizontal
                : ScrollOrientation.Neither;
        }

        #endregion

        #region Activation

        /// <summary>
        /// The form on top. Another form taking its place raises Deactivate on the previous one.
        /// </summary>
        public static Form ActiveForm
        {
            get => activeForm;
            set
            {
                // Setting the current form again does nothing, so a form that stays active gets no
                // Deactivate.
                if (activeForm != value)
                {
                    var previous = activeForm;
                    activeForm = value;
                    // Deactivate runs after the field already holds the new form, so its handlers
                    // see the new ActiveForm, and IsActive is false on the previous form.
                    previous?.OnDeactivate(EventArgs.Empty);
                }
            }
        }

        public bool IsActive => ActiveForm == this;

        /// <summary>
        /// When true, the page appearing does not make the form active.
        /// </summary>
        protected virtual bool ShowWithoutActivation => false;

        public event EventHandler Activated;
        public event EventHandler Deactivate;

        protected virtual void OnActivated(EventArgs e)
        {
            Activated?.Invoke(this, e);
        }

        protected virtual void OnDeactivate(EventArgs e)
        {
            Deactivate?.Invoke(this, e);
        }

        private void FormPageAppearing(object sender, EventArgs e)
        {
            // Every Appearing event of the page makes this form active again.
            if (!ShowWithoutActivation)
                ActiveForm = this;
        }

        #endregion

        #region Closing

        public event FormClosingEventHandler FormClosing;
        public event FormClosedEventHandler FormClosed;

        protected virtual void OnFormClosing(FormClosingEventArgs e)
        {
            FormClosing?.Invoke(this, e);
        }

        protected virtual void OnFormClosed(FormClosedEventArgs e)
        {
            FormClosed?.Invoke(this, e);
        }

        /// <summary>
        /// The back button asks FormClosing; when no handler cancels, the page leaves and the
        /// form is closed.
        /// </summary>
        private void FormPageBackButtonPressed(object sender, FormClosingEventArgs e)
        {
            // Reset first so that only FormClosing handlers decide whether closing goes ahead.
            e.Cancel = false;
            OnFormClosing(e);
            if (!e.Cancel)
                OnFormClosed(new FormClosedEventArgs());
        }

        #endregion

        private void FormPageSizeChanged(object sender, EventArgs e)
        {
            // Page size changes are reported as the form's own Resize and then SizeChanged,
            // passing on the page's event args.
            OnResize(e);
            OnSizeChanged(e);
        }

        public void ShowActivityIndicator()
        {
            // Shown before it starts running; hiding reverses the order, stopping the animation
            // before the indicator disappears.
            activityIndicator.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        public void HideActivityIndicator()
        {
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = false;
        }
    }
}

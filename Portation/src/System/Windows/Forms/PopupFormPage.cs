using System.Threading.Tasks;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// Popup page that stands in for a popup form; it is shown above the navigation stack.
    /// </summary>
    public class PopupFormPage : PopupPage, IFormPage
    {
        public event FormClosingEventHandler BackButtonPressed;

        /// <summary>
        /// As on ContentFormPage, back is blocked unless a handler sets Cancel to false.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var e = new FormClosingEventArgs(CloseReason.UserClosing, true);
            BackButtonPressed?.Invoke(this, e);
            return e.Cancel;
        }

        public new double Height => base.Height - Padding.Top - Padding.Bottom;

        public new double Width => base.Width - Padding.Left - Padding.Right;

        public bool HasSystemPadding { get; set; }
        public bool HasKeyboardOffset { get; set; }

        public Task PushAsync(Xamarin.Forms.NavigationPage page)
        {
            return page.Navigation.PushPopupAsync(this);
        }

        public ContentPage ContentPage => this;

        event EventHandler IFormPage.SizeChanged
        {
            add => base.SizeChanged += value;
            remove => base.SizeChanged -= value;
        }

        event EventHandler IFormPage.Appearing
        {
            add => base.Appearing += value;
            remove => base.Appearing -= value;
        }
    }
}

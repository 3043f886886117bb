/*
 * Wraps a Xamarin.Forms content page as a form page: it turns on iOS safe-area insets, turns the
 * back button into a cancellable closing event, and reports sizes net of padding. Its interface
 * SizeChanged and Appearing events forward to the page's own events.
 */
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace System.Windows.Forms
{
    public class ContentFormPage : ContentPage, IFormPage
    {
        public ContentFormPage ()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea (this, true);
        }

        public event FormClosingEventHandler? BackButtonPressed;

        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();

            // Cancel starts true, so with no subscriber the press is swallowed; a handler must set
            // Cancel to false to let navigation go back.
            var e = new FormClosingEventArgs(CloseReason.UserClosing, true);
            BackButtonPressed?.Invoke(this, e);
            return e.Cancel;
        }

        /// <summary>
        /// Hides the page's Height; for example, 800 minus top padding 20 and bottom padding 30
        /// gives 750.
        /// </summary>
        public double Height => base.Height - Padding.Top - Padding.Bottom;

        public double Width => base.Width - Padding.Left - Padding.Right;

        public bool HasSystemPadding { get; set; }
        public bool HasKeyboardOffset { get; set; }

        public async Task PushAsync (Xamarin.Forms.NavigationPage page)
        {
            await page.PushAsync(this);
        }

        public ContentPage ContentPage => this;

        event EventHandler IFormPage.SizeChanged {
            add {
                base.SizeChanged += value;
            }
            remove {
                base.SizeChanged -= value;
            }
        }

        event EventHandler IFormPage.Appearing {
            add {
                base.Appearing += value;
            }
            remove {
                base.Appearing -= value;
            }
        }
    }
}

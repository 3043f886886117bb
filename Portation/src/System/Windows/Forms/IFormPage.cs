using System.Threading.Tasks;

using Xamarin.Forms;

namespace System.Windows.Forms
{
    /// <summary>
    /// Page that shows a form: a ContentFormPage, or a PopupFormPage for a popup form.
    /// </summary>
    public interface IFormPage
    {
        event EventHandler SizeChanged;
        event EventHandler Appearing;
        event FormClosingEventHandler BackButtonPressed;

        /// <summary>
        /// Usable size inside the page padding.
        /// </summary>
        double Height { get; }
        double Width { get; }

        bool HasSystemPadding { get; set; }
        bool HasKeyboardOffset { get; set; }

        ContentPage ContentPage { get; }

        /// <summary>
        /// Shows the page above the given navigation page.
        /// </summary>
        Task PushAsync(Xamarin.Forms.NavigationPage page);
    }
}

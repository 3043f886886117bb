// Stand-in for the Rg.Plugins.Popup NuGet package (not served here): a popup page is a content page shown above the navigation stack.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// Page shown as a popup through PopupNavigation or the PushPopupAsync extension.
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}

// Stand-in for the Rg.Plugins.Popup NuGet package (not served here): the INavigation extension that shows a popup.
using System.Threading.Tasks;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        /// <summary>
        /// Pushes the popup modally on this navigation and adds it to PopupNavigation's stack.
        /// </summary>
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.PushAsync(sender, page, animate);
        }
    }
}

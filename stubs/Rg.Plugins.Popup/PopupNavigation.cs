// Stand-in for the Rg.Plugins.Popup NuGet package (not served here): popups are pushed modally through a Xamarin.Forms INavigation and tracked in PopupStack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>
        /// Open popups, the last one on top.
        /// </summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// Shows the popup above the application's main page.
        /// </summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>
        /// Closes the top popup; throws when none is open.
        /// </summary>
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        private static readonly PopupNavigationImplementation instance = new PopupNavigationImplementation();

        public static IPopupNavigation Instance => instance;

        internal static Task PushAsync(INavigation navigation, PopupPage page, bool animate)
        {
            return instance.PushAsync(navigation, page, animate);
        }
    }

    internal class PopupNavigationImplementation : IPopupNavigation
    {
        /// <summary>
        /// Each popup with the navigation it was pushed on, so it is popped from the same one.
        /// </summary>
        private readonly List<(PopupPage Page, INavigation Navigation)> stack = new List<(PopupPage, INavigation)>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (stack)
                    return stack.Select(entry => entry.Page).ToList();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var navigation = Application.Current?.MainPage?.Navigation
                ?? throw new InvalidOperationException("There is no main page to show the popup on.");
            return PushAsync(navigation, page, animate);
        }

        internal async Task PushAsync(INavigation navigation, PopupPage page, bool animate)
        {
            lock (stack)
            {
                if (stack.Any(entry => entry.Page == page))
                    throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                stack.Add((page, navigation));
            }
            try
            {
                await navigation.PushModalAsync(page, animate);
            }
            catch
            {
                lock (stack)
                    stack.RemoveAll(entry => entry.Page == page);
                throw;
            }
        }

        public async Task PopAsync(bool animate = true)
        {
            (PopupPage Page, INavigation Navigation) top;
            lock (stack)
            {
                if (stack.Count == 0)
                    throw new IndexOutOfRangeException("No Page in PopupStack");
                top = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            // Only a popup that is still the top modal page is popped, so a page pushed above it
            // is not closed in its place.
            if (top.Navigation.ModalStack.LastOrDefault() == top.Page)
                await top.Navigation.PopModalAsync(animate);
        }
    }
}

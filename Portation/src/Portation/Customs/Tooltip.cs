/*
 * Shows a short or long message through the ITooltiper service resolved from DependencyService.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Portation.Customs {
    public static class Tooltip {
        public static void Show(string message, bool isLongDuration = false) {
            DependencyService.Get<ITooltiper>().Show(message, isLongDuration);
        }
    }
}

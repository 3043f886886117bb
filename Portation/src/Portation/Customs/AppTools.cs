/*
 * Static wrappers that pass version lookup and orientation changes to the IAppTools
 * implementation, resolved through DependencyService on each call.
 */
using Xamarin.Forms;

namespace Portation.Customs {
    public static class AppTools {
        public static string GetVersionNumber() {
            return DependencyService.Get<IAppTools>().GetVersionNumber();
        }

        public static void SetOrienatiton(DeviceOrientation deviceOrientation) {
            DependencyService.Get<IAppTools>().SetOrienatiton(deviceOrientation);
        }
    }
}

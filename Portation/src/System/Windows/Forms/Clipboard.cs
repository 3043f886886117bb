/*
 * Exposes a static text clipboard shaped like the desktop forms API, forwarding each call to
 * Xamarin.Essentials.Clipboard.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace System.Windows.Forms
{
    public sealed class Clipboard
    {
        public static bool ContainsText()
        {
            return Xamarin.Essentials.Clipboard.HasText;
        }

        public static String GetText()
        {
            // Runs the async read on a thread-pool task and blocks on Result, so callers get a
            // plain string.
            return Task.Run(async () => await Xamarin.Essentials.Clipboard.GetTextAsync()).Result;
        }

        public static async void SetText(String text)
        {
            await Xamarin.Essentials.Clipboard.SetTextAsync(text);
        }
    }
}

using System.Threading.Tasks;
using System.Windows.Forms;
using Common;
using Xamarin.Forms;

namespace WorkflowForms
{
    /// <summary>
    /// A message box as a Xamarin.Forms alert over the application's page, shown from any thread. Returns
    /// the DialogResult of the button pressed.
    /// </summary>
    public static class MessageBox
    {
        public static Task<DialogResult> Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButtons.OK);
        }

        public static Task<DialogResult> Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// The alert is modal over the whole application, so it needs no owner form.
        /// </summary>
        public static Task<DialogResult> Show(System.Windows.Forms.Form owner, string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons);
        }

        /// <summary>
        /// An alert has no default button; closing it without a choice (the back button) answers its
        /// second button.
        /// </summary>
        public static Task<DialogResult> Show(string text, string caption, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                Page page = Xamarin.Forms.Application.Current.MainPage;
                if (buttons == MessageBoxButtons.YesNo)
                    return await page.DisplayAlert(caption, text, StringManager.GetSysString("yes"), StringManager.GetSysString("no")) ? DialogResult.Yes : DialogResult.No;

                await page.DisplayAlert(caption, text, StringManager.GetSysString("ok"));
                return DialogResult.OK;
            });
        }
    }
}

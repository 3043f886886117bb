/*
 * Shows the shared app parameters in editable fields plus a picker of mobile apps fetched while
 * the page is built. Save copies the field texts back into WorkflowFormsApp.AppParameters, turns
 * the picked index back into a dictionary key, persists the parameters and pops the page. Show
 * pushes a new instance, so every visit fetches the app list again. The two small classes at the
 * end describe a JSON reply carrying a result code and a start form path.
 */
using Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WorkflowForms.Mobile;
using Xamarin.Forms;

namespace WorkflowForms.Mobile
{
    public class SettingPage : ContentPage
    {
        Entry serverUrlEntry;
        Entry startFormFileNameEntry;
        Entry anonymousUserNameEntry;
        Entry anonymousPasswordEntry;
        Dictionary<string, string> mobileAppsDictionary;
        Picker mobileAppPicker;

        public SettingPage()
        {
            this.Title = StringManager.GetSysString("settings");

            var serverUrlLabel = new Label { Text = "ServerUrl" };

            serverUrlEntry = new Entry { Text = WorkflowFormsApp.AppParameters.ServerUrl, Keyboard = Keyboard.Url };

            var startFormFileNameLabel = new Label { Text = "StartFormFileName" };

            startFormFileNameEntry = new Entry { Text = WorkflowFormsApp.AppParameters.StartFormFileName };

            var anonymousUserNameLabel = new Label { Text = "AnonymousUserName" };

            anonymousUserNameEntry = new Entry { Text = WorkflowFormsApp.AppParameters.AnonymousUserName };

            var anonymousPasswordLabel = new Label { Text = "AnonymousPassword" };

            anonymousPasswordEntry = new Entry { Text = WorkflowFormsApp.AppParameters.AnonymousPassword };

            // The constructor blocks until the list arrives; a failed fetch throws out of the
            // constructor, wrapped in an AggregateException.
            mobileAppsDictionary = Task.Run(
                    async () => { return await WorkflowFormsApp.Current.GetMobileApps(); }
                ).Result;

            // A saved MobileAppName that is not a key in the fetched list leaves the picker empty.
            mobileAppsDictionary.TryGetValue(WorkflowFormsApp.AppParameters.MobileAppName, out var mobileAppName);

            var mobileAppLabel = new Label { Text = "MobileApp" };

            // The picker shows the dictionary's values (display names) while the keys stay in
            // mobileAppsDictionary; a null mobileAppName leaves nothing selected.
            mobileAppPicker = new Picker { Title = StringManager.GetSysString("pick_mobile_app"), ItemsSource = mobileAppsDictionary.Values.ToList(), SelectedItem = mobileAppName };

            var stack = new StackLayout
            {
                Children =
                    {
                        serverUrlLabel,
                        serverUrlEntry,

                        startFormFileNameLabel,
                        startFormFileNameEntry,

                        anonymousUserNameLabel,
                        anonymousUserNameEntry,

                        anonymousPasswordLabel,
                        anonymousPasswordEntry,

                        mobileAppLabel,
                        mobileAppPicker,
                    }
            };
            // Both toolbar items share order Default and priority 0, so they keep the order in
            // which they are added.
            ToolbarItems.Add(new ToolbarItem(StringManager.GetSysString("save"), null, async () => { await Save(); }, ToolbarItemOrder.Default, 0) { IconImageSource = Mobile.Resources.SaveIcon });
            ToolbarItems.Add(new ToolbarItem(StringManager.GetSysString("explorer"), null, async () => { await FileExplorerPage.Show(); }, ToolbarItemOrder.Default, 0) { IconImageSource = Mobile.Resources.FolderIcon });

            this.Content = new ScrollView { Content = stack };
        }

        async Task Save()
        {
            // Entry texts are copied unchanged; the picked app is stored by key, reusing the
            // picker's index into Values on Keys, which enumerate in the same order: with {a: App
            // A, b: App B}, picking App B (index 1) stores b.
            WorkflowFormsApp.AppParameters.ServerUrl = serverUrlEntry.Text;
            WorkflowFormsApp.AppParameters.StartFormFileName = startFormFileNameEntry.Text;
            WorkflowFormsApp.AppParameters.AnonymousUserName = anonymousUserNameEntry.Text;
            WorkflowFormsApp.AppParameters.AnonymousPassword = anonymousPasswordEntry.Text;
            // SelectedIndex is -1 when nothing is picked; the saved MobileAppName is then kept.
            if (mobileAppPicker.SelectedIndex >= 0)
                WorkflowFormsApp.AppParameters.MobileAppName = mobileAppsDictionary.Keys.ToList()[mobileAppPicker.SelectedIndex];

            // Persisting comes before the pop, so edits are written before the page is left.
            WorkflowFormsApp.Current.SaveAppParameters();
            await WorkflowFormsApp.MainNvigationPage.PopAsync();
        }

        public static async Task Show()
        {
            await WorkflowFormsApp.MainNvigationPage.PushAsync(new SettingPage());
        }
    }



    /// <summary>
    /// result_code binds by its own name, while StartForm is read from start_form.
    /// </summary>
    class ServerStartForm
    {
        public int result_code { get; set; }
        [JsonProperty("start_form")]
        public StartForm StartForm { get; set; }
    }

    class StartForm
    {
        /// <summary>
        /// Only the path of the start form is read from the reply.
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }
    }
}

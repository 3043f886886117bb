/*
 * Builds a scrollable page that shows a message, with its title as a bold label when the
 * navigation bar is hidden. It adds toolbar items for settings and for writing to the help desk.
 * Show pushes a new page onto the main navigation page each time.
 */
using Common;
using System;
using System.Threading.Tasks;
using WorkflowForms.WorkflowServer;
using Xamarin.Forms;

namespace WorkflowForms.Mobile
{
    public class MessagePage : ContentPage
    {
        public const string TITLE_FONT_FAMILY = "Tahoma";

        public const double TITLE_FONT_SIZE = 20;

        public const string MESSAGE_FONT_FAMILY = "Tahoma";

        public const double MESSAGE_FONT_SIZE = 12;

        public MessagePage(string title, string message, bool hasNavigationBar)
        {
            Title = title;
            this.SetAppThemeColor(BackgroundColorProperty, Color.White, Color.Black);
            StackLayout stackLayout =
                new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center
                };
            // With a navigation bar the title appears there, so the in-page title label is added
            // only without one.
            if (!hasNavigationBar)
            {
                stackLayout.Children.Add(
                    new Label()
                    {
                        Text = Title,
                        FontFamily = TITLE_FONT_FAMILY,
                        FontSize = TITLE_FONT_SIZE,
                        FontAttributes = FontAttributes.Bold
                    });
            }
            stackLayout.Children.Add(
                new Label()
                {
                    Text = message,
                    FontFamily = MESSAGE_FONT_FAMILY,
                    FontSize = MESSAGE_FONT_SIZE,
                    MaxLines = Device.RuntimePlatform == "iOS" ? 381 : -1
                });
            NavigationPage.SetHasNavigationBar(this, hasNavigationBar);
            bool helpDeskEnabled = WorkflowServerClient.Enabled;
            // Missing app parameters count as debug mode, so settings stay reachable when
            // parameters have not loaded.
            if (WorkflowFormsApp.AppParameters?.IsDebugMode??true)
            {
                ToolbarItems.Add(
                    new ToolbarItem(
                        StringManager.GetSysString("settings"),
                        null,
                        async () =>
                        {
                            await SettingPage.Show();
                        },
                        helpDeskEnabled ? ToolbarItemOrder.Secondary : ToolbarItemOrder.Primary)
                    {
                        IconImageSource = Mobile.Resources.SettingsIcon
                    }
                );
            }
            if (helpDeskEnabled)
            {
                ToolbarItems.Add(
                    new ToolbarItem(
                        StringManager.GetSysString("write_to_us"),
                        null,
                        async () =>
                        {
                            // The shown message is passed to the help desk form as an error task,
                            // so the report carries the text the user saw.
                            await WorkflowFormsApp.ShowHelpDeskForm(message, WorkflowFormsApp.HelpDeskTaskType.Error);
                        },
                        ToolbarItemOrder.Secondary));
            }
            // The ScrollView lets long messages scroll beyond the screen height.
            Content =
                new ScrollView()
                {
                    Content = stackLayout
                };
        }

        public static async Task Show(string title, string message, bool hasNavigationBar)
        {
            await WorkflowFormsApp.MainNvigationPage.PushAsync(new MessagePage(title, message, hasNavigationBar));
        }
    }
}

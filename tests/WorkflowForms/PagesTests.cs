/*
 * Drives the app's own pages and form commands through the Screen helper: pages are pushed or
 * built on the main thread, views are found by type, taps are simulated by raising their events
 * inside Screen.Main, and Screen.Until polls until the UI has reacted. The EngineServer fixture
 * for the "Engine" collection comes in through the constructor, and each test gets a new Screen
 * that Dispose releases. Tests change shared static state: app parameters, the server client,
 * DependencyService and MessagingCenter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using Portation.Customs;
using WorkflowForms;
using WorkflowForms.Mobile;
using WorkflowForms.WorkflowServer;
using Xamarin.Forms;
using Xunit;

namespace WorkflowFormsTests
{
    [Collection("Engine")]
    public class PagesTests : System.IDisposable
    {
        private readonly EngineServer server;
        /// <summary>
        /// xUnit makes an instance for each test, so every test has its own Screen, released in
        /// Dispose.
        /// </summary>
        private readonly Screen screen = new Screen();

        public PagesTests(EngineServer server) => this.server = server;

        public void Dispose() => screen.Dispose();

        [Theory]
        [InlineData("First")]
        [InlineData("")]
        public async Task SettingPageSavesTheParameters(string savedMobileApp)
        {
            using EngineServer engine = await AppTests.Engine(("First", null), ("Second", null));
            // The theory starts once with a saved app name and once with an empty one; in both
            // cases picking index 1 must save "Second", the second app the engine was started
            // with.
            WorkflowFormsApp.AppParameters.MobileAppName = savedMobileApp;
            SettingPage page = await Screen.Push(() => new SettingPage());
            await Screen.Main(() =>
            {
                // The first two entries hold the server URL and the start-form file name, the
                // first two fields checked at the end.
                var entries = Screen.Views<Entry>(page).ToList();
                entries[0].Text = "http://127.0.0.1:9/";
                entries[1].Text = "B.xml";
                Screen.Views<Picker>(page).Single().SelectedIndex = 1;
                ((IMenuItemController)page.ToolbarItems[0]).Activate();
                return true;
            });
            await Screen.Until(() => Screen.Current != page);

            // The file is read back, not AppParameters, so the test proves the settings reached
            // disk.
            var saved = JsonConvert.DeserializeObject<WorkflowFormsAppParameters>(File.ReadAllText(WorkflowFormsApp.ConfigFilePath));
            Assert.Equal(("http://127.0.0.1:9/", "B.xml", "Second"), (saved.ServerUrl, saved.StartFormFileName, saved.MobileAppName));
        }

        [Fact]
        public async Task FileExplorerListsFoldersThenFilesGoesInAndUp()
        {
            string root = Directory.CreateTempSubdirectory("explorer").FullName;
            EngineServer.Write(root, "a.txt", "a");
            EngineServer.Write(root, "z/b.txt", "b");
            FileExplorerPage page = await Screen.Push(() => new FileExplorerPage(root));
            ListView list = Screen.Views<ListView>(page).Single();
            string Titles() => string.Join(" ", list.ItemsSource.Cast<DirectoryItem>().Select(item => item.Title));

            // "z" comes before "a.txt" although "a" sorts first, so this shows that folders are
            // listed before files.
            Assert.Equal("z a.txt", Titles());
            await Screen.Main(() =>
            {
                // Tapping row 0 opens folder z, whose only entry is b.txt.
                list.NotifyRowTapped(0, null);
                return true;
            });
            Assert.Equal("b.txt", Titles());
            await Screen.Main(() =>
            {
                // The page's single button goes up a level, so the list shows the root's entries
                // again and the title is the root folder's name.
                Screen.Views<Button>(page).Single().SendClicked();
                return true;
            });
            Assert.Equal(("z a.txt", Path.GetFileName(root)), (Titles(), page.Title));
        }

        [Theory]
        [InlineData(false, false, new string[0])]
        [InlineData(true, false, new[] { "settings" })]
        [InlineData(true, true, new[] { "settings", "write_to_us" })]
        public async Task MessagePageOffersSettingsInDebugModeAndTheHelpDesk(bool debug, bool helpDesk, string[] items)
        {
            WorkflowServerClient.Start(helpDesk ? server.Url : "http://127.0.0.1:1/");
            // The page is built only after the client's Enabled flag matches this case.
            await Screen.Until(() => WorkflowServerClient.Enabled == helpDesk);
            WorkflowFormsApp.AppParameters.IsDebugMode = debug;

            MessagePage page = await Screen.Main(() => new MessagePage("title", "message", true));

            // The expected texts are looked up through StringManager in order: debug alone gives
            // settings, debug with the help desk adds write_to_us, and neither gives no items.
            Assert.Equal(items.Select(StringManager.GetSysString), page.ToolbarItems.Select(item => item.Text));
        }

        /// <summary>
        /// Records toast messages instead of showing them, so a test can wait for one and check its
        /// text.
        /// </summary>
        private class Toasts : ITooltiper
        {
            public readonly List<string> Shown = new List<string>();

            public void Show(string message, bool isLongDuration) => Shown.Add(message);
        }

        [Fact]
        public async Task ImageViewerSavesTheImageToTheAlbumFromItsMenu()
        {
            string image = Path.Combine(Directory.CreateTempSubdirectory("image").FullName, System.Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(image, new byte[] { 1, 2, 3 });
            var toasts = new Toasts();
            DependencyService.RegisterSingleton<ITooltiper>(toasts);
            // The photo library is created by reflection, by type name, from the assembly that
            // holds PlatformServices.
            DependencyService.RegisterSingleton((IPhotoLibrary)System.Activator.CreateInstance(typeof(ClientApp.Droid.PlatformServices).Assembly.GetType("ClientApp.Droid.PhotoLibrary")));
            await Screen.Main(() => ImageViewer.Show(false, ImageSource.FromFile(image), image));
            Page page = Screen.Current;
            Button save = Screen.Views<Button>(page).Single();
            // The save button's parent is the menu, whose Opacity and IsVisible are checked once
            // it opens.
            var menu = (VisualElement)save.Parent;

            // The last ImageButton opens the menu; Until waits for Opacity 1 before save is
            // tapped.
            await Screen.Main(() => { Screen.Views<ImageButton>(page).Last().SendClicked(); return true; });
            await Screen.Until(() => menu.Opacity == 1);
            Assert.True(menu.IsVisible && menu.Opacity == 1);
            await Screen.Main(() => { save.SendClicked(); return true; });
            await Screen.Until(() => toasts.Shown.Any());

            // The copy is expected in MyPictures under the same file name, which the Guid keeps
            // unique, and it is deleted after the check.
            string saved = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), Path.GetFileName(image));
            Assert.Equal(StringManager.GetSysString("file_saved_successfully"), toasts.Shown.Single());
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(saved));
            File.Delete(saved);
        }

        [Fact]
        public async Task FormCommandsShowTheImageViewerAndAContextMenuWhosePickedItemRunsItsCommands()
        {
            // A fresh copy of the forms, so the expected image path below can be built from this
            // directory.
            string directory = FormEngine.CopyForms();
            WorkflowForm form = await FormEngine.Show(Path.Combine(directory, "Plugins.xml"));
            // With IsPlatformEnabled set, the page's action-sheet request goes out as the
            // MessagingCenter message handled on the next line.
            form.Page.IsPlatformEnabled = true;
            // Every action sheet is answered with "Pick" at once, so the menu item's commands run
            // with no user. MessagingCenter is static, so the handler is removed in finally.
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, sheet) => sheet.SetResult("Pick"));
            try
            {
                await Screen.Main(() => form.GetCommand("ShowMenu").Execute());
                // The picked item's commands run after the menu resolves, so the test polls until
                // the title ends with "Picked".
                await Screen.Until(() => form.Text.EndsWith("Picked"));
                Assert.EndsWith("Picked", form.Text);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
            }

            await Screen.Main(() => form.GetCommand("ShowImage").Execute());

            // ShowImage must put an Image on the current page whose file is image.png in the
            // copied directory.
            Assert.Contains(Screen.Views<Image>(Screen.Current), image => (image.Source as FileImageSource)?.File == Path.Combine(directory, "image.png"));
        }
    }
}

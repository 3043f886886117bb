/*
 * Drives the mobile app's start page and its start-up code on the platform's main thread, against
 * engine processes from EngineServer. Screen is made once per test: it snapshots AppParameters and
 * catches and answers every alert through MessagingCenter. On Dispose it stops the update checker,
 * pops the navigation stack to its root and restores the snapshot. Tests push a page, act on its
 * views inside Screen.Main and poll with Screen.Until until the expected text appears. They then
 * assert once more, so a timeout fails showing what was actually displayed. Private steps of
 * StartPage are reached by reflection, through Screen.Call and by setting one of its fields
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json;
using WorkflowForms;
using WorkflowForms.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace WorkflowFormsTests
{
    /// <summary>
    /// The application's pages driven on the platform's main thread, as the host drives them;
    /// alerts are kept and answered at once. The parameters are put back afterwards.
    /// </summary>
    public sealed class Screen : IDisposable
    {
        /// <summary>
        /// Added to under a lock inside the MessagingCenter handler. Tests read the alert messages
        /// from here to see what the page told the user.
        /// </summary>
        public readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        /// <summary>
        /// A JSON snapshot of AppParameters, taken when the Screen is built. It is written back
        /// over the parameters in the constructor and again in Dispose, so one test's changes do
        /// not reach the next.
        /// </summary>
        private readonly string parameters = JsonConvert.SerializeObject(WorkflowFormsApp.AppParameters);

        public Screen()
        {
            // Only the read matters. It comes after the snapshot is taken, so anything the read
            // changes in the snapshot's properties of AppParameters is put back on the next line.
            _ = FormEngine.App;
            JsonConvert.PopulateObject(parameters, WorkflowFormsApp.AppParameters);
            WorkflowFormsApp.MainNvigationPage.IsPlatformEnabled = true;
            // Every alert a page sends through MessagingCenter is recorded and answered with false
            // at once, so the awaiting code carries on without a user. The subscription is keyed
            // on this Screen and removed in Dispose.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (Alerts)
                    Alerts.Add(alert);
                alert.SetResult(false);
            });
        }

        public static Page Current => WorkflowFormsApp.MainNvigationPage.CurrentPage;

        public static Task<T> Main<T>(Func<T> function) => Device.InvokeOnMainThreadAsync(function);

        public static Task Main(Func<Task> function) => Device.InvokeOnMainThreadAsync(function);

        /// <summary>
        /// Waits (20 s at most) for the condition, checked on the main thread.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            // Polls every 100 ms, up to 200 times. On timeout it returns quietly, so the caller's
            // assertion afterwards is what fails.
            for (int i = 0; i < 200 && !await Main(condition); i++)
                await Task.Delay(100);
        }

        public static async Task<T> Push<T>(Func<T> create) where T : Page
        {
            T page = await Main(create);
            await Main(() => WorkflowFormsApp.MainNvigationPage.PushAsync(page));
            // An empty call on the main thread returns only after any work the push queued there
            // ahead of it has run.
            await Main(() => true);
            return page;
        }

        /// <summary>
        /// Walks the logical tree depth first, visiting the element itself before its children, and
        /// yields every element of type T.
        /// </summary>
        public static IEnumerable<T> Views<T>(Element element) =>
            (element is T view ? new[] { view } : Enumerable.Empty<T>()).Concat(element.LogicalChildren.SelectMany(Views<T>));

        /// <summary>
        /// Calls a private instance method by name on the object's runtime type. A wrong name makes
        /// GetMethod return null, so the call throws NullReferenceException. An exception thrown
        /// inside the method comes out wrapped in TargetInvocationException.
        /// </summary>
        public static object Call(object target, string method, params object[] arguments) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            UpdateChecker.Dispose();
            // Wait blocks until the stack is back at its root page, and only then are the
            // parameters written back.
            Main(() => WorkflowFormsApp.MainNvigationPage.PopToRootAsync()).Wait();
            JsonConvert.PopulateObject(parameters, WorkflowFormsApp.AppParameters);
        }
    }

    [Collection("Engine")]
    public class AppTests : IDisposable
    {
        /// <summary>
        /// The shared engine of the "Engine" collection, injected by xUnit; screen, by contrast, is
        /// new for every test.
        /// </summary>
        private readonly EngineServer server;
        private readonly Screen screen = new Screen();

        public AppTests(EngineServer server) => this.server = server;

        public void Dispose() => screen.Dispose();

        /// <summary>
        /// An engine of its own serving these mobile apps (name: start form, or null), with the
        /// app data in a fresh folder; connected behind the licence check.
        /// </summary>
        internal static async Task<EngineServer> Engine(params (string Name, string StartForm)[] apps)
        {
            var engine = new EngineServer();
            WorkflowFormsApp.LoadAppParameters();
            foreach (var app in apps)
            {
                EngineServer.Write(engine.Folder, app.Name + "/app.json", JsonConvert.SerializeObject(new { title = app.Name + " title", start_form = app.StartForm }));
                foreach (string form in new[] { "A.xml", "B.xml", "OtherStart.xml" })
                    EngineServer.Write(engine.Folder, app.Name + "/Forms/" + form, $"<Form Name=\"{form}\" Title=\"{app.Name} {form}\"/>");
            }
            // Connects with an empty user name. The test's using disposes the returned engine.
            await engine.Connect("");
            return engine;
        }

        /// <summary>
        /// The engine's own address gets as far as the refused licence.
        /// </summary>
        [Theory]
        [InlineData(null, "license_error")]
        [InlineData("127.0.0.1:1", "server_connection_error")]
        [InlineData("engine.test", "connecting")]
        [InlineData("localhost", "invalid_ip_adress")]
        [InlineData("http://300.1.2.3/", "invalid_ip_adress")]
        public async Task StartPageChecksTheAddressThenConnects(string address, string message)
        {
            // The rows expect these results: the shared engine's own URL reaches the licence
            // refusal, and a closed port gives a connection error. A dotted host name shows the
            // connecting stage. localhost, and an address with a part above 255, are refused as
            // invalid.
            StartPage page = await Screen.Push(() => new StartPage());
            await Screen.Main(() =>
            {
                // A null row stands for the shared server's URL, which is only known when the test
                // runs.
                Screen.Views<Entry>(page).Single().Text = address ?? server.Url;
                Screen.Views<Button>(page).Single().SendClicked();
                return true;
            });
            // The message may show as an alert, as the current page's title or as a label on the
            // start page, so all three are gathered into one sequence.
            Func<IEnumerable<string>> shown = () => screen.Alerts.Select(alert => alert.Message).Append(Screen.Current.Title).Concat(Screen.Views<Label>(page).Select(label => label.Text));
            await Screen.Until(() => shown().Contains(StringManager.GetSysString(message)));

            // Gathered again on the main thread, so a failure lists what was actually shown.
            Assert.Contains(StringManager.GetSysString(message), await Screen.Main(() => shown().ToList()));
        }

        [Theory]
        [InlineData("https://engine.test:8443", "https://engine.test:8443/")]
        [InlineData("127.0.0.1:5080", "http://127.0.0.1:5080/")]
        public async Task EnginePathKeepsTheSchemeAndAddsHttpWhenMissing(string address, string path)
        {
            StartPage page = await Screen.Main(() => new StartPage());

            Assert.Equal(path, Screen.Call(page, "GetValidEnginePath", address));
        }

        [Theory]
        [InlineData(0, "")]
        [InlineData(1, "Only")]
        public async Task NoneOrOneMobileAppIsTakenAtOnce(int count, string saved)
        {
            using EngineServer engine = await Engine(new[] { ("Only", (string)null) }.Take(count).ToArray());
            // Take(count) yields zero or one app. The (string)null cast gives the tuple's second
            // element a type.
            StartPage page = await Screen.Push(() => new StartPage());
            // mobileAppsDictionary is set directly to what the engine lists, then PickMobileApp
            // runs with index 0. With no apps the saved name becomes empty; with one app it
            // becomes that app's name.
            typeof(StartPage).GetField("mobileAppsDictionary", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, await WorkflowFormsApp.Current.GetMobileApps());

            Screen.Call(page, "PickMobileApp", 0);

            Assert.Equal(saved, WorkflowFormsApp.AppParameters.MobileAppName);
        }

        [Fact]
        public async Task PickedMobileAppIsDownloadedAndItsStartFormShown()
        {
            using EngineServer engine = await Engine(("First", null), ("Second", "B.xml"), ("Third", null));
            StartPage page = await Screen.Push(() => new StartPage());
            typeof(StartPage).GetField("mobileAppsDictionary", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, await WorkflowFormsApp.Current.GetMobileApps());
            // Fills the page's picker from the dictionary set above. The call returns a Task,
            // which is awaited.
            await (Task)Screen.Call(page, "PrepareMobileAppSelection");

            Picker picker = Screen.Views<Picker>(page).Single();
            // The picker items are the app titles from app.json, in the order the apps were
            // created.
            Assert.Equal(new[] { "First title", "Second title", "Third title" }, picker.ItemsSource.Cast<string>());
            await Screen.Main(() =>
            {
                picker.SelectedIndex = 1;
                Screen.Views<Button>(page).Single().SendClicked();
                return true;
            });
            // Index 1 is "Second", whose start form is B.xml. The page title "Second B.xml"
            // therefore shows that the download finished and the form opened.
            await Screen.Until(() => Screen.Current.Title == "Second B.xml");

            Assert.Equal("Second", WorkflowFormsApp.AppParameters.MobileAppName);
            // OtherStart.xml is not the start form, so finding it locally shows that the app's
            // whole Forms folder was fetched, not only the form that opened.
            Assert.True(File.Exists(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "OtherStart.xml")));
        }

        /// <summary>
        /// The picked app has no start form, or is gone from the engine so that its download fails.
        /// </summary>
        [Theory]
        [InlineData(false, "form_not_exists")]
        [InlineData(true, "server_connection_error")]
        public async Task PickedMobileAppThatDoesNotOpenTellsWhyAndStopsTheSpinner(bool gone, string message)
        {
            using EngineServer engine = await Engine(("Only", null));
            // With no start form in app.json, OtherStart.xml is the file used instead, as the
            // start form test below shows. Deleting it leaves the app with nothing to open.
            File.Delete(Path.Combine(engine.Folder, "Only/Forms/OtherStart.xml"));
            StartPage page = await Screen.Push(() => new StartPage());
            typeof(StartPage).GetField("mobileAppsDictionary", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, await WorkflowFormsApp.Current.GetMobileApps());
            await (Task)Screen.Call(page, "PrepareMobileAppSelection");
            // Removing the app's folder after the picker is filled means the listed app is gone
            // from the engine by the time it is downloaded.
            if (gone)
                Directory.Delete(Path.Combine(engine.Folder, "Only"), true);

            await Screen.Main(() =>
            {
                Screen.Views<Picker>(page).Single().SelectedIndex = 0;
                Screen.Views<Button>(page).Single().SendClicked();
                return true;
            });
            // The page shows the reason followed by the try-again text in a single label, and the
            // spinner must have stopped as well.
            string info = StringManager.GetSysString(message) + " " + StringManager.GetSysString("try_again");
            ActivityIndicator spinner = Screen.Views<ActivityIndicator>(page).Single();
            Func<bool> told = () => Screen.Views<Label>(page).Any(label => label.Text == info) && !spinner.IsRunning;
            await Screen.Until(told);

            Assert.True(await Screen.Main(told));
        }

        /// <summary>
        /// The rows set the order of choice. A saved file that exists wins. An empty saved name
        /// falls back to the engine's start form. A saved file that does not exist, with no engine
        /// start form, falls back to OtherStart.xml.
        /// </summary>
        [Theory]
        [InlineData("A.xml", "B.xml", "A.xml")]
        [InlineData("", "B.xml", "B.xml")]
        [InlineData("Missing.xml", null, "OtherStart.xml")]
        public async Task StartFormIsTheSavedOneThenTheEnginesThenAnyStartForm(string saved, string engineStartForm, string expected)
        {
            using EngineServer engine = await Engine(("App", engineStartForm));
            WorkflowFormsApp.AppParameters.MobileAppName = "App";
            WorkflowFormsApp.AppParameters.StartFormFileName = saved;
            // The saved app name and start form are set and the app's sources are downloaded
            // before the private GetStartFormPath picks a path.
            await WorkflowFormsApp.Current.SourceFileDownload(true, true);
            StartPage page = await Screen.Main(() => new StartPage());

            string path = await (Task<string>)Screen.Call(page, "GetStartFormPath");

            Assert.Equal(expected, Path.GetFileName(path));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task FirstRunUnpacksTheHeadsResourcesAndKeepsAnExistingConfig(bool configExists)
        {
            using EngineServer engine = await Engine();
            // Engine() without apps only supplies a fresh data folder, so app.settings.json exists
            // only when this row writes it.
            if (configExists)
                EngineServer.Write(WorkflowFormsApp.AppDataDirectoryPath, "app.settings.json", "{\"DefaultServerUrl\":\"http://127.0.0.1:7/\"}");
            Assembly.Load("ClientApp.Droid");

            AssemblyResourceLoader.LoadResourcesFromAssembly();

            // A config already in the data folder is kept and its URL is read. Without one, the
            // unpacked resources supply the default server URL.
            Assert.Equal(configExists ? "http://127.0.0.1:7/" : "http://127.0.0.1:5080/", WorkflowFormsApp.AppParameters.DefaultServerUrl);
            // Unpacking the resources also writes images under the form directory.
            Assert.True(File.Exists(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, "Images", "LogoEnDark.png")));
        }

        [Theory]
        [InlineData("ru-RU", "Добро пожаловать!")]
        [InlineData("en-US", "Welcome!")]
        public async Task SetLocaleSwitchesTheTexts(string locale, string welcome)
        {
            bool changed = false;
            EventHandler handler = (sender, e) => changed = true;
            WorkflowFormsApp.Current.LocaleChanged += handler;
            try
            {
                // The LocaleChanged handler sets changed. The page is created after the switch, so
                // its labels are built in the new language.
                WorkflowFormsApp.Current.SetLocale(new CultureInfo(locale));
                StartPage page = await Screen.Push(() => new StartPage());

                Assert.True(changed);
                Assert.Contains(welcome, Screen.Views<Label>(page).Select(label => label.Text));
            }
            finally
            {
                // The handler is removed and English is restored even on failure, because
                // WorkflowFormsApp.Current and the texts are shared by later tests.
                WorkflowFormsApp.Current.LocaleChanged -= handler;
                WorkflowFormsApp.Current.SetLocale(new CultureInfo("en-US"));
            }
        }

        [Fact]
        public void FormsStartLocaleSwitchesTheInterfaceLanguage()
        {
            try
            {
                // Building the form from Locale.xml is enough to switch the interface language;
                // the form is never shown. The text for "save" is checked afterwards.
                new WorkflowForm(null, Path.Combine(FormEngine.CopyForms(), "Locale.xml"), FormEngine.App, new Dictionary<string, object>(), false, 1, false, false, false);

                Assert.Equal("Сохранить", StringManager.GetSysString("save"));
            }
            finally
            {
                WorkflowFormsApp.Current.SetLocale(new CultureInfo("en-US"));
            }
        }

        [Fact]
        public async Task UpdateCheckerAsksForARestartOnANewVersion()
        {
            using EngineServer engine = await Engine();
            // The engine now reports version 2, which the checker is expected to treat as newer
            // than the running app.
            EngineServer.Write(engine.Folder, "about.version", "2");

            // Screen records the restart prompt as an alert, and Screen.Dispose later stops the
            // checker.
            UpdateChecker.Start(TimeSpan.FromMinutes(1), 1);
            string prompt = StringManager.GetSysString("program_updated_restart_message");
            await Screen.Until(() => screen.Alerts.Any(alert => alert.Message == prompt));

            Assert.Contains(prompt, screen.Alerts.Select(alert => alert.Message));
        }
    }
}

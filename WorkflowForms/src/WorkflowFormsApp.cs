using Common;
using FormObjects.WorkflowEngineClientFiles.About;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Loader;
using System.Threading.Tasks;
using WorkflowForms.Mobile;
using WorkflowForms.WorkflowServer;
using Xamarin.Forms;

namespace WorkflowForms
{
    /// <summary>
    /// The program's Application: its folders and parameters, the start page, the connection to
    /// the workflow engine, the download of the chosen mobile app and the forms it opens.
    /// </summary>
    public class WorkflowFormsApp : Application, IWorkflowFormsApp
    {
        private const string CONFIG_FILE_NAME = "app.settings.json";
        private const string HELP_DESK_ADD_FORM = "resource://HelpDesk/XML/HelpDeskTaskAdd.xml";
        private static readonly TimeSpan UPDATE_CHECK_INTERVAL = new TimeSpan(0, 1, 0);

        /// <summary>
        /// Kinds of the issues sent to the help desk.
        /// </summary>
        public enum HelpDeskTaskType
        {
            Error
        }

        #region Folders and parameters

        public static new WorkflowFormsApp Current => (WorkflowFormsApp)Application.Current;

        public static WorkflowFormsAppParameters AppParameters { get; private set; }

        public static NavigationPage MainNvigationPage { get; private set; }

        public static Size ScreenSize => Device.Info.ScaledScreenSize;

        /// <summary>
        /// The program's own files; the binary sync compares the engine's binaries with them.
        /// </summary>
        public static string AppDirectoryPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The program's data folder. The folder paths are worked out on every call.
        /// </summary>
        public static string AppDataDirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WorkflowForms");

        public static string AppTempDirectoryPath => Path.Combine(AppDataDirectoryPath, "Temp");

        public static string WorkflowBinDirectoryPath => Path.Combine(AppDataDirectoryPath, "WorkflowBin");

        public static string WorkflowFormDirectoryPath => Path.Combine(AppDataDirectoryPath, "WorkflowForm");

        public static string ConfigFilePath => Path.Combine(AppDataDirectoryPath, CONFIG_FILE_NAME);

        public static string ResourceConfigFilePath => Path.Combine(AppTempDirectoryPath, CONFIG_FILE_NAME);

        /// <summary>
        /// A missing config file gives the default parameters.
        /// </summary>
        public static void LoadAppParameters()
        {
            AppParameters = File.Exists(ConfigFilePath) ? JsonConvert.DeserializeObject<WorkflowFormsAppParameters>(File.ReadAllText(ConfigFilePath)) : new WorkflowFormsAppParameters();
        }

        public void SaveAppParameters()
        {
            Directory.CreateDirectory(AppDataDirectoryPath);
            File.WriteAllText(ConfigFilePath, JsonConvert.SerializeObject(AppParameters, Newtonsoft.Json.Formatting.Indented));
        }

        public object GetAppParameter(string name)
        {
            return typeof(WorkflowFormsAppParameters).GetProperty(name).GetValue(AppParameters);
        }

        public void SetAppParameter(string name, object value)
        {
            typeof(WorkflowFormsAppParameters).GetProperty(name).SetValue(AppParameters, value);
        }

        #endregion

        public int LoadMode { get; }

        public OSAppTheme AppTheme => RequestedTheme;

        public event EventHandler<AppThemeChangedEventArgs> AppThemeChanged
        {
            add { RequestedThemeChanged += value; }
            remove { RequestedThemeChanged -= value; }
        }

        public event EventHandler LocaleChanged;

        /// <summary>
        /// Reads the strings, unpacks the first-run resources (which loads the parameters), points
        /// the plug-in loading at WorkflowBin and shows the start page.
        /// </summary>
        public WorkflowFormsApp()
        {
            StringManager.Init();
            AssemblyResourceLoader.LoadResourcesFromAssembly();
            // Without an assembly marked [AssemblyResources] the loader returns before loading
            // the parameters.
            LoadAppParameters();
            AssemblyLoadContext.Default.Initialize(WorkflowBinDirectoryPath);
            MainNvigationPage = new NavigationPage(new StartPage());
            MainPage = MainNvigationPage;
        }

        public void SetLocale(CultureInfo culture)
        {
            StringManager.SetSystemLocale(culture);
            LocaleChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            UpdateChecker.Dispose();
            Quit();
        }

        #region Engine

        /// <summary>
        /// Connects to the engine at ServerUrl with the anonymous user (the licence check is part
        /// of it), loads the user's form settings and starts asking the help desk for its issue
        /// count.
        /// </summary>
        public async Task EngineConnectionInitialize()
        {
            await EngineConnection.Initialize(AppParameters.ServerUrl, AppParameters.AnonymousUserName, AppParameters.AnonymousPassword);
            await UserFormInfoData.Instance.LoadUserFormData();
            WorkflowServerClient.Start(AppParameters.ServerUrl);
        }

        /// <summary>
        /// Mobile app name to its title.
        /// </summary>
        public async Task<Dictionary<string, string>> GetMobileApps()
        {
            return await EngineConnection.Client.GetMobileApps();
        }

        /// <summary>
        /// The engine's start form of the chosen mobile app, or null when it names none.
        /// </summary>
        public async Task<string> GetMobileAppStartForm()
        {
            string reply = await EngineConnection.Client.GetMobileAppStartForm(AppParameters.MobileAppName);
            return JsonConvert.DeserializeObject<ServerStartForm>(reply)?.StartForm?.Path;
        }

        /// <summary>
        /// Brings the chosen mobile app's forms in WorkflowFormDirectoryPath (and its binaries)
        /// up to date, then watches the engine's version from the one read.
        /// </summary>
        public async Task SourceFileDownload(bool checkSource, bool checkBinary = false)
        {
            SourceFileDownloader downloader = new SourceFileDownloader(WorkflowFormDirectoryPath, checkSource, checkBinary, AppParameters.MobileAppName);
            await downloader.LoadAsync();
            UpdateChecker.Start(UPDATE_CHECK_INTERVAL, SourceFileDownloader.LastAboutVersion);
        }

        #endregion

        #region Forms

        /// <summary>
        /// A relative path is taken in WorkflowFormDirectoryPath.
        /// </summary>
        public async Task LoadMainForm(string path)
        {
            await TryLoadForm(null, Path.Combine(WorkflowFormDirectoryPath, path), false, null, new Dictionary<string, object>(), 1, false, false, false);
        }

        /// <summary>
        /// Builds and shows the form; a form with a parent is closed with it. A failure is shown
        /// as an error page and gives null.
        /// </summary>
        public async Task<IWorkflowForm> TryLoadForm(IWorkflowForm parentForm, string path, bool isModal, IWorkflowForm callerForm, Dictionary<string, object> parameters, float scaleFactor, bool showWithoutFocus, bool isPopup, bool isThread)
        {
            try
            {
                WorkflowForm form = new WorkflowForm(parentForm, path, this, parameters, isModal, scaleFactor, showWithoutFocus, isPopup, isThread);
                if (parentForm is WorkflowForm parent)
                {
                    parent.AddChildForm(form);
                    form.FormClosed += (sender, e) => parent.RemoveChildForm(form);
                }
                if (isModal)
                    form.ShowDialog();
                else
                    await form.Show();
                return form;
            }
            catch (Exception exception)
            {
                await OnException(string.Format(StringManager.GetSysString("document_load_error"), path), exception);
                return null;
            }
        }

        public static async Task ShowHelpDeskForm(string message, HelpDeskTaskType type)
        {
            await Current.TryLoadForm(null, HELP_DESK_ADD_FORM, false, null, new Dictionary<string, object>() { { "Message", message }, { "Type", type.ToString() } }, 1, false, false, false);
        }

        #endregion

        #region Messages

        public static async Task OnError(string title, string message)
        {
            await Device.InvokeOnMainThreadAsync(async () => await MessagePage.Show(title, message, true));
        }

        public static async Task OnException(string title, Exception exception)
        {
            Logger.Write(new LogEntry() { Message = title + exception.ToPrettyString(), Severity = System.Diagnostics.EventLogEntryType.Error });
            await OnError(title, AppParameters.IsDebugMode ? exception.ToPrettyString() : exception.Message);
        }

        public static async Task OnLicenseError(LicenseCheck licenseCheck)
        {
            await OnError(StringManager.GetSysString("license_error"), licenseCheck?.Message);
        }

        /// <summary>
        /// Warns that the engine's licence ends at expiring, and waits for the user's answer.
        /// </summary>
        public static async Task OnLicenseWarningByTime(System.Windows.Forms.Form owner, DateTime expiring)
        {
            await Device.InvokeOnMainThreadAsync(async () => await MessageBox.Show(owner, string.Format(StringManager.GetSysString("license_expiring"), expiring), StringManager.GetSysString("attention"), System.Windows.Forms.MessageBoxButtons.OK));
        }

        #endregion
    }
}

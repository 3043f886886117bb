/*
 * Runs the workflow engine as a separate dotnet process on a free loopback port and points the
 * app's data folder at a temporary one. The tests then check the engine client: licence refusal,
 * saving of per-user table settings, logging on from a form and reading a user's settings back.
 * The "Engine" collection shares one EngineServer across every class marked with it and runs them
 * one after another, since the data folder variable, EngineConnection and UserFormInfoData are
 * process-wide. A test that needs apps or users of its own starts a second engine through
 * AppTests.Engine and disposes it when done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using FormObjects.WorkflowEngineClientFiles;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using WorkflowForms;
using Xunit;

namespace WorkflowFormsTests
{
    /// <summary>
    /// The workflow engine stand-in (stubs/WorkflowEngine) on a free loopback port, serving a temporary folder,
    /// and the app's data folder (XDG_DATA_HOME) moved into a temporary folder while the collection runs.
    /// </summary>
    public sealed class EngineServer : IDisposable
    {
        /// <summary>
        /// Created when the server is built and deleted in Dispose. The engine process serves this
        /// folder, and tests write app files into it.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("engine").FullName;
        public string Url { get; }
        private readonly Process process;
        /// <summary>
        /// The variable's value before this server started, put back in Dispose. Servers can nest,
        /// and each one restores the value that was set before it.
        /// </summary>
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public EngineServer()
        {
            CommonTests.Locale.Init();
            // Set before LoadAppParameters, so the parameters are read from the new folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("data").FullName);
            WorkflowFormsApp.LoadAppParameters();
            // "Sales" matches the app folder that FileSyncTests writes on the engine side.
            WorkflowFormsApp.AppParameters.MobileAppName = "Sales";
            // Listening on port 0 lets the system pick a free port, which is read and then
            // released so the engine process can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            // The engine is started as "dotnet WorkflowEngine.dll <port> <folder>", with its
            // output redirected so the readiness line can be read.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "WorkflowEngine.dll"));
            start.ArgumentList.Add(port.ToString());
            start.ArgumentList.Add(Folder);
            process = Process.Start(start);
            process.StandardOutput.ReadLine(); // printed once it listens
        }

        /// <summary>
        /// Opens EngineConnection the way Initialize does after the licence check.
        /// </summary>
        public Task Connect(string userName) => EngineConnection.Open(new WorkflowEngineHttpClient(Url), userName, "");

        /// <summary>
        /// Creates any missing folders along the path, so nested names such as "sub/b.xml" can be
        /// written in one call.
        /// </summary>
        public static void Write(string folder, string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
            File.WriteAllText(Path.Combine(folder, path), text);
        }

        public void Dispose()
        {
            // The process is killed and waited for before its folder is deleted. Then the data
            // folder this server set is removed and the earlier value is restored.
            process.Kill();
            process.WaitForExit();
            Directory.Delete(Folder, true);
            Directory.Delete(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), true);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        }
    }

    /// <summary>
    /// DisableParallelization stops the collection from running beside other tests.
    /// ICollectionFixture makes xUnit build one EngineServer for the collection and dispose it
    /// after the collection's last test.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection : ICollectionFixture<EngineServer> { }

    [Collection("Engine")]
    public class EngineClientTests
    {
        private readonly EngineServer server;

        public EngineClientTests(EngineServer server) => this.server = server;

        [Fact]
        public async Task RefusedLicenceThrowsLicenseException()
        {
            // Initialize reaches the licence check, which this engine refuses. The exception
            // carries the check's result.
            var e = await Assert.ThrowsAsync<LicenseException>(() => EngineConnection.Initialize(server.Url, "", ""));
            Assert.False(e.LicenseCheck.Licensed);
        }

        [Fact]
        public async Task UserFormInfoDataSavesOnlyChangedForms()
        {
            await server.Connect("settings-user");
            // Seeds form B's table sort as "old" on the engine for this user, then loads the
            // user's data into the shared instance.
            await EngineConnection.Client.SetTableUserFormInfo(new UserFormInfo { Name = "B", TablesInfo = new List<UserTableInfo> { new UserTableInfo { Name = "t", SortInfo = "old" } } });
            var data = UserFormInfoData.Instance;
            await data.LoadUserFormData();

            // B's info is edited directly, which does not mark it as changed, while
            // UpdateUserFormData marks A. Saving both should therefore write only A.
            data.GetUserFormInfo("B").TablesInfo[0].SortInfo = "not marked";
            data.UpdateUserFormData("A", "t", null, null, "changed");
            data.SaveUserFormData("B");
            data.SaveUserFormData("A");

            List<UserFormInfo> forms;
            // The save does not finish inside SaveUserFormData, so the engine is polled for up to
            // 10 seconds until A joins B as a second form.
            var waited = Stopwatch.StartNew();
            do
                forms = (await EngineConnection.Client.GetTableUserFormInfo()).Forms;
            while (forms.Count < 2 && waited.Elapsed.TotalSeconds < 10);
            Assert.Equal("changed", forms.Single(f => f.Name == "A").TablesInfo[0].SortInfo);
            Assert.Equal("old", forms.Single(f => f.Name == "B").TablesInfo[0].SortInfo);
        }

        private static Task<WorkflowForm> ShowPlugins() => FormEngine.Show(Path.Combine(FormEngine.CopyForms(), "Plugins.xml"));

        [Fact]
        public async Task FormLogsOnAsAUserAndLoadsTheUsersSettings()
        {
            using EngineServer engine = await AppTests.Engine();
            await engine.Connect("ann");
            // The settings are seeded as the named user, then the connection drops back to an
            // anonymous one, so the later logon is what loads them.
            await EngineConnection.Client.SetTableUserFormInfo(new UserFormInfo { Name = "Plugins", TablesInfo = new List<UserTableInfo> { new UserTableInfo { Name = "t", SortInfo = "saved" } } });
            await engine.Connect("");
            // users.json gives the engine a user with a password and a full name for the Logon
            // command to check.
            EngineServer.Write(engine.Folder, "users.json", "{\"ann\": {\"password\": \"secret\", \"full_name\": \"Ann Lee\"}}");
            WorkflowForm form = await ShowPlugins();
            int changes = 0;
            LoginChangedHandler counted = () => changes++;
            form.LoginChanged += counted;
            try
            {
                form.GetParameter("Password").SetValue("wrong");
                // A wrong password makes Logon throw HttpRequestException. The user name stays
                // empty, LoginChanged is not raised and no sort info is loaded.
                await Assert.ThrowsAsync<HttpRequestException>(() => form.GetCommand("Logon").Execute());
                Assert.Equal(("", 0, null), (EngineConnection.UserName, changes, form.GetUserTableSortInfo("t")));

                form.GetParameter("Password").SetValue("secret");
                await form.GetCommand("Logon").Execute();

                // The right password sets the user name and full name, raises LoginChanged once,
                // and loads the sort info saved for that user.
                Assert.Equal(("ann", "Ann Lee", 1, "saved"), (EngineConnection.UserName, EngineConnection.UserFullName, changes, form.GetUserTableSortInfo("t")));
            }
            finally
            {
                form.LoginChanged -= counted;
            }
        }

        [Fact]
        public async Task TableSettingChangedInAFormIsSavedWhenItClosesAndReadBackAfterTheNextConnection()
        {
            await server.Connect("table-user");
            await UserFormInfoData.Instance.LoadUserFormData();
            WorkflowForm form = await ShowPlugins();
            // The Orders object's text is changed while the form is open, and closing the form
            // saves it.
            form.GetControl("Orders").GetWindowsControl.Text = "open only";

            form.CloseForm(false, false);
            var waited = Stopwatch.StartNew();
            // Polls the engine every 50 ms, for up to 10 seconds, until any form settings have
            // been saved.
            while (!(await EngineConnection.Client.GetTableUserFormInfo()).Forms.Any() && waited.Elapsed.TotalSeconds < 10)
                await Task.Delay(50);
            // Reconnecting and reloading means the form shown next reads what the engine saved.
            await server.Connect("table-user");
            await UserFormInfoData.Instance.LoadUserFormData();

            Assert.Equal("open only", (await ShowPlugins()).GetControl("Orders").GetWindowsControl.Text);
        }
    }
}

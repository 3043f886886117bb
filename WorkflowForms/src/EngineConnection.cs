using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common;

[assembly: InternalsVisibleTo("Tests")]

namespace WorkflowForms
{
    /// <summary>
    /// The program's one connection to the workflow engine: Initialize checks the engine's licence and logs
    /// on; Client serves the forms and the file sync from then on.
    /// </summary>
    public static class EngineConnection
    {
        private static WorkflowEngineHttpClient httpClient;

        /// <summary>
        /// A logon made with "remember" replaces the given user when the connection is opened again.
        /// </summary>
        private static string rememberedUserName;
        private static string rememberedPassword;

        /// <summary>
        /// Null until Initialize has passed the licence check and logged on.
        /// </summary>
        public static IWorkflowEngineClient Client
        {
            get
            {
                return httpClient;
            }
        }

        public static string UserName { get; private set; }

        public static string UserFullName { get; private set; }

        /// <summary>
        /// The requests that Run has started; done once all of them have finished.
        /// </summary>
        public static Task Running { get; private set; } = Task.CompletedTask;

        /// <summary>
        /// Connects to the engine at serverUrl: a refused licence throws LicenseException, a licence that ends
        /// soon fills Client.LicenseExpiringDateTime; then logs on (anonymously for an empty user name).
        /// </summary>
        public static async Task Initialize(string serverUrl, string userName, string password)
        {
            var client = new WorkflowEngineHttpClient(serverUrl);
            await client.CheckLicense();
            await Open(client, userName, password);
        }

        /// <summary>
        /// What Initialize does once the client has passed the licence check.
        /// </summary>
        internal static async Task Open(WorkflowEngineHttpClient client, string userName, string password)
        {
            if (rememberedUserName != null)
            {
                userName = rememberedUserName;
                password = rememberedPassword;
            }
            var user = await client.Logon(userName, password, false);
            httpClient = client;
            UserName = user.UserName;
            UserFullName = user.FullName;
        }

        /// <summary>
        /// Logs on to the open connection as another user. longToken asks the engine for a long-lived session;
        /// remember keeps the user for the next time the connection is opened.
        /// </summary>
        public static async Task LogonAsUser(string userName, string password, bool longToken, bool remember)
        {
            var user = await httpClient.Logon(userName, password, longToken);
            UserName = user.UserName;
            UserFullName = user.FullName;
            rememberedUserName = remember ? userName : null;
            rememberedPassword = remember ? password : null;
        }

        /// <summary>
        /// Sends a request in the background; its failure is logged, not thrown.
        /// </summary>
        public static void Run(Func<IWorkflowEngineClient, Task> action)
        {
            IWorkflowEngineClient client = Client;
            Running = Task.WhenAll(Running, Task.Run(async () =>
            {
                try
                {
                    await action(client);
                }
                catch (Exception e)
                {
                    Logger.Write(new LogEntry { Message = StringManager.GetLogString("engine_request_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error });
                }
            }));
        }
    }
}

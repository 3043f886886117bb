using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace WorkflowForms.WorkflowServer
{
    /// <summary>
    /// Client of the help-desk server (path "helpdesk" of the engine's address). It asks for the
    /// count of the user's new issues every POLL_INTERVAL; the help desk is Enabled while the
    /// server answers.
    /// </summary>
    public static class WorkflowServerClient
    {
        private static readonly TimeSpan POLL_INTERVAL = new TimeSpan(0, 0, 30);

        private static readonly HttpClient httpClient = new HttpClient();

        private static Timer timer;

        private static Uri countUri;

        public static bool Enabled { get; private set; }

        public static int IssueCount { get; private set; }

        /// <summary>
        /// Raised on the main thread when IssueCount or Enabled changes.
        /// </summary>
        public static event EventHandler IssueCountChanged;

        /// <summary>
        /// Starts polling the help-desk server of the engine at serverUrl, at once and then every
        /// POLL_INTERVAL; a previous polling stops.
        /// </summary>
        public static void Start(string serverUrl)
        {
            timer?.Dispose();
            countUri = new Uri(new Uri(serverUrl), "helpdesk/count");
            timer = new Timer(async state => await Poll(), null, TimeSpan.Zero, POLL_INTERVAL);
        }

        private static async Task Poll()
        {
            bool enabled = false;
            int count = 0;
            try
            {
                string reply = await httpClient.GetStringAsync(countUri + "?user=" + Uri.EscapeDataString(EngineConnection.UserName ?? string.Empty));
                count = JObject.Parse(reply).Value<int>("count");
                enabled = true;
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry() { Message = StringManager.GetLogString("help_desk_count_error") + e.ToPrettyString(), Severity = EventLogEntryType.Warning });
            }
            if (enabled != Enabled || count != IssueCount)
            {
                Enabled = enabled;
                IssueCount = count;
                Device.BeginInvokeOnMainThread(() => IssueCountChanged?.Invoke(null, EventArgs.Empty));
            }
        }
    }
}

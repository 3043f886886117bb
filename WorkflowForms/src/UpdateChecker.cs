/*
 * Polls the Workflow Engine on a timer for the current about version and tells the user to restart
 * once it differs from the version the app started with. Start replaces any running singleton
 * instance, and Dispose stops its timer.
 */
using System;
using System.Threading.Tasks;
using FormObjects.WorkflowEngineClientFiles;
using FormObjects.WorkflowEngineClientFiles.About;
using System.Threading;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using System.Diagnostics;
using Common;

namespace WorkflowForms
{
    /// <summary>
    /// Loads data form Workflow Engine about updates
    /// </summary>
    public sealed class UpdateChecker
    {
        private static readonly TimeSpan MIN_UPDATE_INTERVAL = new TimeSpan(0, 0, 30);
        private static UpdateChecker instance;

        private Task task;
        private CancellationToken cancellationToken;
        private TimeSpan checkInterval;
        private long aboutVersion;
        private Timer timer;

        readonly CancellationTokenSource tokenSource = new CancellationTokenSource();

        public static void Start(TimeSpan checkInterval, long lastAboutVersion)
        {
            TryStop();
            instance = new UpdateChecker(checkInterval, lastAboutVersion);
            instance.StartTimer();
        }

        private static void TryStop()
        {
            if (instance is null)
                return;

            instance.StopTimer();
        }

        private UpdateChecker(TimeSpan checkInterval, long aboutVersion)
        {
            // A requested interval below 30 seconds is raised to 30; for example, 10 seconds
            // becomes 30.
            this.checkInterval = (checkInterval >= MIN_UPDATE_INTERVAL) ? checkInterval : MIN_UPDATE_INTERVAL;
            this.aboutVersion = aboutVersion;
        }

        private void StartTimer()
        {
            // With a due time of zero, the first check runs right away, then again every
            // checkInterval on a thread-pool thread.
            timer = new Timer(Loop, new object(), TimeSpan.Zero, checkInterval);
        }

        private void StopTimer()
        {
            timer.Dispose();
        }

        /// <summary>
        /// Runs as async void from the timer, so every exception is caught and logged here as a
        /// warning instead of escaping.
        /// </summary>
        private async void Loop(object state)
        {
            try
            {
                var response = await EngineConnection.Client.GetInformation("CurrentAboutVersion");
                int version = Convert.ToInt32(response.Result);

                // A server value of 0 is ignored. A known version that changes shows the restart
                // message and leaves aboutVersion as it was. When the app started with 0, the
                // first nonzero server version becomes the baseline without a message; for
                // example, 0 then 42 stores 42.
                if (aboutVersion != version && version != 0)
                {
                    if (aboutVersion != 0)
                    {
                        MessageBox.Show(new System.Windows.Forms.Form(false), StringManager.GetSysString("program_updated_restart_message"), StringManager.GetSysString("attention"), System.Windows.Forms.MessageBoxButtons.OK);
                        return;
                    }
                    else
                    {
                        aboutVersion = version;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry()
                {
                    Severity = EventLogEntryType.Warning,
                    Message = StringManager.GetLogString("checking_updates_error") + e.ToPrettyString()
                });
            }
        }

        public static void Dispose()
        {
            TryStop();
        }
    }
}

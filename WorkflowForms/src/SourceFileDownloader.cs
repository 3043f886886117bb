/*
 * Runs the startup update. On a background worker it fetches the server's source and binary file
 * lists, synchronizes source files into the download folder, stages binary files plus a delete
 * manifest, and reports progress as ProgressStateMessage values. LoadAsync blocks until the worker
 * signals completedEvent, rethrows any worker failure wrapped in a new exception, and then sets
 * Result from RunUpdater. The synchronizers call back into DownloadItem and ReportProgress, and
 * ReportProgress depends on the worker created by LoadAsync.
 */
using FormObjects.WorkflowEngineClientFiles;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using System;
using System.Linq;
using System.IO;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.ComponentModel;
using Common;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;

namespace WorkflowForms
{
    public class SourceFileDownloader
    {

        private const int BUFFER_LENGTH = 65000;
        private const int SHOW_FORM_DELAY = 1200; // milliseconds
        private const string UPDATER_FOLDER = "Updater";

        /// <summary>
        /// Shared digest used by FileTreeSynchronizer.GetHash to compare local files with server
        /// hashes.
        /// </summary>
        public static MD5 HASHER = MD5.Create();

        private readonly bool checkSource;
        private readonly bool checkBinary;

        /// <summary>
        /// Set by each list fetch, so when both checks run, the binary list's version is the one
        /// kept.
        /// </summary>
        private long aboutVersion;

        private bool askForUpdate;

        /// <summary>
        /// Copied from aboutVersion when the worker finishes without error.
        /// </summary>
        public static long LastAboutVersion { get; private set; }
        private string downloadPath;
        private string binaryDownloadPath;
        private string mobileAppName;

        public string DownloadPath 
        {
            get
            {
                return downloadPath;
            }
        }

        private BackgroundWorker worker;
        private ManualResetEvent completedEvent;
        private ProgressStateMessage lastMessage;
        private ProgressState currentStatus;
        private Exception lastException;

        public SourceFileDownloaderResult Result { get; private set; }

        public SourceFileDownloader(string downloadPath, bool checkSource, bool checkBinary, string mobileAppName)
        {
            this.downloadPath = downloadPath;

            this.checkSource = checkSource;
            this.checkBinary = checkBinary;
            this.mobileAppName = mobileAppName;

            // The binary staging path always ends with a separator, since the synchronizer appends
            // relative paths to it directly.
            if (checkBinary)
                binaryDownloadPath = WorkflowFormsApp.WorkflowBinDirectoryPath + $"{Path.DirectorySeparatorChar}";

            // Adds the trailing separator, so "C:\Src" becomes "C:\Src\"; the synchronizer then
            // strips it as part of root, and relative local paths come out without a leading
            // separator.
            if (!downloadPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                this.downloadPath += Path.DirectorySeparatorChar;

            if (!Directory.Exists(downloadPath))
                Directory.CreateDirectory(downloadPath);

            Result = SourceFileDownloaderResult.NotExecuted;
        }

        public enum SourceFileDownloaderResult
        {
            NotExecuted,
            Finished,
            ExitRequested
        }

        public async Task LoadAsync()
        {
            Prepare();

            worker = CreateWorker();
            worker.RunWorkerAsync();

            // Blocks the calling thread until Worker_DoWork's finally block sets the event, so
            // nothing below runs before the worker ends.
            completedEvent.WaitOne();
            completedEvent.Dispose();

            if (lastException != null)
                throw new Exception(StringManager.GetLogString("source_file_download_error") + lastException?.ToString() );

            if (await RunUpdater(Path.Combine(AppDomain.CurrentDomain.BaseDirectory ?? string.Empty, UPDATER_FOLDER)))
                Result = SourceFileDownloaderResult.ExitRequested;
            else
                Result = SourceFileDownloaderResult.Finished;
        }

        /// <summary>
        /// Prepares for downloading process.
        /// </summary>
        private void Prepare()
        {
            // Creates a fresh unsignalled event for each load; LoadAsync disposes it after
            // waiting, so each load needs Prepare first.
            completedEvent = new ManualResetEvent(false);
            lastMessage = new ProgressStateMessage(ProgressState.Preparing, 0, 0);
            currentStatus = ProgressState.Preparing;
            askForUpdate = false;
            lastException = null;
        }

        /// <summary>
        /// Creates the worker.
        /// </summary>
        /// <returns>The worker instance.</returns>
        private BackgroundWorker CreateWorker()
        {
            BackgroundWorker worker = new BackgroundWorker();
            // Required for worker.ReportProgress, which otherwise throws
            // InvalidOperationException.
            worker.WorkerReportsProgress = true;
            worker.DoWork += Worker_DoWork;
            return worker;
        }

        #region Worker Events
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Source files are checked before binaries.
                if (checkSource)
                    AsyncPump.Run(LoadFiles);

                if (checkBinary)
                    AsyncPump.Run(CheckBinaryFiles);

                LastAboutVersion = aboutVersion;

                e.Result = askForUpdate;
            }
            catch (Exception ex)
            {
                e.Result = ex;
                // Stored for LoadAsync, which rethrows it after the wait.
                lastException = ex;
            }
            finally
            {
                // Signalled on success and failure alike, so LoadAsync never waits forever.
                completedEvent.Set();
            }
        }
        #endregion
        /// <summary>
        /// Loads the files, if file is not found on disk, loads it and save.
        /// </summary>
        private async Task LoadFiles()
        {
            var list = await EngineConnection.Client.GetSourceFileList(mobileAppName);

            currentStatus = ProgressState.Checking;
            ReportProgress(0, list.Files.Count);
            aboutVersion = list.AboutVersion;

            new DefaultFileTreeSynchronizer(this, downloadPath).Synchronize(list.Files);
        }

        private async Task CheckBinaryFiles()
        {
            var list = await EngineConnection.Client.GetBinaryFileList(mobileAppName);

            currentStatus = ProgressState.BinaryChecking;
            ReportProgress(0, list.Files.Count);
            aboutVersion = list.AboutVersion;

            // The staging folder is emptied first, so only files from this check and no leftover
            // manifest remain in it.
            if (Directory.Exists(binaryDownloadPath))
            {
                Directory.Delete(binaryDownloadPath, true);
            }

            // Compares against the application folder but downloads into the staging folder; this
            // synchronizer never deletes installed files.
            var binarySynchronizer = new BinaryFileTreeSynchronizer(this, WorkflowFormsApp.AppDirectoryPath, binaryDownloadPath);

            currentStatus = ProgressState.BinaryChecking;

            binarySynchronizer.Synchronize(list.Files);

            // HasUpdaterUpdates alone does not request an update here.
            if (binarySynchronizer.HasUpdates)
            {
                binarySynchronizer.CreateDeleteManifest();
                askForUpdate = true;
            }
        }

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="done">The done.</param>
        /// <param name="all">All.</param>
        public void ReportProgress(int done, int all)
        {
            lastMessage = new ProgressStateMessage(currentStatus, done, all);
            // The percentage argument is always 0; listeners get the counts from the message
            // object.
            worker.ReportProgress(0, lastMessage);
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="item">The source item.</param>
        /// <param name="finalPath">Final destination path.</param>
        public async Task DownloadItem(SourceItem item, string finalPath)
        {
            // Carries the item's relative path and its binary flag, which the binary synchronizer
            // sets to true.
            SourceFileRequest fileRequest = new SourceFileRequest(){ FilePath = item.path, IsBinary = item.isBinary, MobileAppName = WorkflowFormsApp.AppParameters.MobileAppName };

            RemoteFileInfo response = await EngineConnection.Client.DownloadSourceFile(fileRequest);

            // FileMode.Create overwrites an existing file; the response stream is copied in
            // 65000-byte chunks and disposed together with the output.
            using (Stream inputStream = response.FileByteStream)
            using (Stream outputStream = new FileStream(finalPath, FileMode.Create, FileAccess.Write, FileShare.None))
                await inputStream.StreamCopyTo(outputStream, BUFFER_LENGTH);
        }

        private async Task<bool> RunUpdater(string updaterPath)
        {
            try
            {
                return true;
            }
            catch (Exception e)
            {
                string message = e is System.ComponentModel.Win32Exception && ((System.ComponentModel.Win32Exception)e).NativeErrorCode == 1223 ? // user denied the UAC prompt
                    StringManager.GetSysString("update_installation_cancelled") : StringManager.GetSysString("starting_update_error");

                if (!(e is System.ComponentModel.Win32Exception) || ((System.ComponentModel.Win32Exception)e).NativeErrorCode != 1223)
                {
                    Logger.Write(new LogEntry() { Message = StringManager.GetLogString("starting_update_process_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error});
                }

                message += StringManager.GetSysString("continue_program_loading");

                System.Windows.Forms.DialogResult answer = await MessageBox.Show(message, StringManager.GetSysString("update"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxDefaultButton.Button2);

                return answer == System.Windows.Forms.DialogResult.No;
            }
        }
    }

    /// <summary>
    /// Progress snapshot passed as the worker's user state: the current phase and the zero-based
    /// count done out of the total.
    /// </summary>
    public struct ProgressStateMessage
    {
        public ProgressState State;
        public int DoneCount;
        public int AllCount;

        public ProgressStateMessage(ProgressState state, int doneCount, int allCount)
        {
            State = state;
            DoneCount = doneCount;
            AllCount = allCount;
        }
    }
}

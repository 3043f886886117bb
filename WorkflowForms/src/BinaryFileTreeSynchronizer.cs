/*
 * Stages binary updates instead of applying them: changed or missing files are downloaded into a
 * separate folder that mirrors the synchronized tree. Local entries the server no longer lists are
 * only recorded, and CreateDeleteManifest later writes them out as relative paths. The base class
 * Synchronize drives DownloadItem and RemoveItem, which set HasUpdates or HasUpdaterUpdates; the
 * caller reads those flags and calls CreateDeleteManifest afterwards.
 */
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace WorkflowForms
{
    public class BinaryFileTreeSynchronizer : FileTreeSynchronizer
    {
        private const string UPDATER_FOLDER = "Updater";
        private const string DELETE_MANIFEST_FILENAME = "_delete.manifest";

        private readonly string downloadPath;

        /// <summary>
        /// Paths relative to synchronizePath, filled by RemoveItem during Synchronize and read by
        /// CreateDeleteManifest.
        /// </summary>
        public List<string> ItemForDelete { get; private set; }
        public bool HasUpdates { get; private set; }
        public bool HasUpdaterUpdates { get; private set; }

        public BinaryFileTreeSynchronizer(SourceFileDownloader downloader, string synchronizePath, string downloadPath)
            :base(downloader, synchronizePath)
        {
            this.downloadPath = downloadPath;
            ItemForDelete = new List<string>();
        }

        protected override bool AllowCreateFolder
        {
            get
            {
                return false;
            }
        }

        protected override SourceItem CreateSourceItem(KeyValuePair<string, string> file)
        {
            return new SourceItem(file.Key, file.Value, true);
        }

        protected override string GetDownloadPath(string root)
        {
            // Maps a local folder onto the staging folder; with synchronizePath "C:\App\" and
            // downloadPath "C:\Bin\", root "C:\App\" becomes "C:\Bin\".
            return root.Replace(synchronizePath, downloadPath);
        }

        protected override async Task DownloadItem(SourceItem item, string downloadPath, string fileName)
        {
            // Files whose path contains an "Updater\" segment set only HasUpdaterUpdates; every
            // other download sets HasUpdates, the flag the downloader uses to write the manifest
            // and ask for an update.
            if (fileName.Contains($"{UPDATER_FOLDER}\\"))
            {
                this.HasUpdaterUpdates = true;
            }
            else
            {
                this.HasUpdates = true;
            }

            if (!Directory.Exists(Path.GetDirectoryName(downloadPath + fileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(downloadPath + fileName));
            await downloader.DownloadItem(item, downloadPath + fileName);
        }

        protected override void RemoveItem(string path, bool isFolder)
        {
            if (path == null)
                return;

            if (path.EndsWith("Thumbs.db", System.StringComparison.OrdinalIgnoreCase))
                return;

            if (path.EndsWith(".pdb", System.StringComparison.OrdinalIgnoreCase))
                return;

            HasUpdates = true;

            // Nothing is deleted here; the entry waits in the list with the synchronizePath prefix
            // stripped.
            ItemForDelete.Add(path.Replace(synchronizePath, string.Empty));
        }

        public void CreateDeleteManifest()
        {
            // With nothing to remove, no manifest file is written.
            if (ItemForDelete.Count == 0)
            {
                return;
            }

            if (!Directory.Exists(downloadPath))
                Directory.CreateDirectory(downloadPath);

            // FileMode.Create overwrites any earlier manifest; the file holds one relative path
            // per line.
            using (var stream = new FileStream(downloadPath + DELETE_MANIFEST_FILENAME, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(stream))
            {
                ItemForDelete.ForEach((fileName) =>
                {
                    writer.WriteLine(fileName);
                });
            }
        }

        protected override void ReportProgress(int done, int all)
        {
            downloader.ReportProgress(done, all);
        }
    }
}

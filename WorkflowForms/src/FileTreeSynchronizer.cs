/*
 * Makes a local folder tree match a server list that maps relative paths to hashes, through hooks
 * that subclasses supply. Synchronize orders the list and builds items with CreateSourceItem.
 * SynchronizeFolder then downloads each listed file that is missing locally or whose MD5 differs,
 * and hands every local entry that is neither listed nor an ancestor of a listed path to
 * RemoveItem. Where downloads land and what removal does are left to GetDownloadPath, DownloadItem
 * and RemoveItem. Failures are logged, not rethrown.
 */
using System;
using System.Linq;
using FormObjects.WorkflowEngineClientFiles.ResponseFiles;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using Common;

namespace WorkflowForms
{
    public abstract class FileTreeSynchronizer
    {
        protected readonly SourceFileDownloader downloader;
        protected readonly string synchronizePath;

        private Func<KeyValuePair<string, string>, SourceItem> CreateSourceItemFunction;

        protected abstract SourceItem CreateSourceItem(KeyValuePair<string, string> file);

        protected abstract string GetDownloadPath(string root);

        protected abstract bool AllowCreateFolder { get; }

        protected abstract Task DownloadItem(SourceItem item, string downloadPath, string fileName);

        protected abstract void RemoveItem(string path, bool isFolder);

        protected abstract void ReportProgress(int done, int all);

        protected FileTreeSynchronizer(SourceFileDownloader downloader, string synchronizePath)
        {
            this.downloader = downloader;
            this.synchronizePath = synchronizePath;

            CreateSourceItemFunction = CreateSourceItem;
        }

        public void Synchronize(Dictionary<string, string> files)
        {
            var items = files.OrderBy((p) => p.Key).Select(CreateSourceItemFunction).ToArray();

            try
            {
                this.SynchronizeFolder(synchronizePath, items);
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry()
                {
                    Message = StringManager.GetLogString("update_load_error") + e.ToPrettyString(),
                    Severity =  System.Diagnostics.EventLogEntryType.Error
                });
            }
        }

        private void SynchronizeFolder(string root, SourceItem[] items)
        {
            List<String> newDirectories = new List<string>();
            var directoriesForAnalysis = items.Select(x => x.path).ToList();

            // Collects every ancestor folder of the listed paths: for "a\b\c.dll" the passes yield
            // "a\b", then "a", then an empty name that is filtered out, which ends the loop.
            while (directoriesForAnalysis.Count > 0)
            {
                directoriesForAnalysis = directoriesForAnalysis
                    .Select(x => Path.GetDirectoryName(x))
                    .Distinct()
                    .Where(x => !string.IsNullOrEmpty(x))
                    .ToList();
                newDirectories.AddRange(directoriesForAnalysis);
            }

            // Local paths are made relative by removing root, so root must match the prefix the
            // directory listing returns for these paths to compare equal with item paths.
            var directories = Directory.GetDirectories(root, "*", SearchOption.AllDirectories)
                .Select(x => x.Replace(root, "")).ToArray();
            var files = Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(x => x.Replace(root, "")).Union(directories).ToArray();
            var downloadPath = GetDownloadPath(root);

            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i];

                // Files ending in dll.config are never downloaded, and a path that resolves
                // outside the download folder is skipped.
                if (!item.path.EndsWith("dll.config") && IsInsideFolder(downloadPath, item.path))
                {

                    var file = files.FirstOrDefault(x => x == item.path);

                    // A listed folder (null hash) that is missing locally is not created here;
                    // folders come into being when DownloadItem creates the directory of a file
                    // inside them.
                    if (file == null)
                    {
                        if (!item.IsFolder())
                        {
                            AsyncPump.Run(() => DownloadItem(item, downloadPath, item.path));
                        }
                    }
                    else if (!item.IsFolder() && GetHash(Path.Combine(root, file)) != item.hash)
                    {
                        AsyncPump.Run(() => DownloadItem(item, downloadPath, item.path));
                    }

                    // Progress is zero-based: after the last of 10 items, the call reports 9 of
                    // 10.
                    ReportProgress(i, items.Length);
                }
            }

            var itemsPaths = items.Select(x => x.path).ToList();
            // Any local entry that is neither listed nor an ancestor of a listed item is removed,
            // resolved against root.
            var pathToDelete = files.Except(newDirectories).Where(x => !itemsPaths.Contains(x)).Select(x => Path.Combine(root, x)).ToList();
            // A path that is not an existing file is passed as a folder, and this includes entries
            // already gone from disk.
            foreach (var path in pathToDelete)
            {
                RemoveItem(path, !File.Exists(path));
            }
        }

        private static bool IsInsideFolder(string folder, string relativePath)
        {
            // The base path gets a trailing separator so that a sibling such as "C:\AppData" does
            // not count as inside "C:\App\". The relative path is appended without a separator, so
            // folder is expected to end with one; "..\x" under "C:\App\" resolves to "C:\x" and
            // fails the check.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(folder + relativePath);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }

        private static string GetHash(string path)
        {
            var hash = new StringBuilder();

            using (FileStream stream = File.OpenRead(path))
            {
                // Produces a lowercase hex digest with two digits per byte (0x0A becomes "0a"),
                // which is compared with the server hash as a plain string.
                Array.ForEach(SourceFileDownloader.HASHER.ComputeHash(stream), (b) => hash.Append(b.ToString("x2")));

                return hash.ToString();
            }
        }
    }

}

/*
 * Applies the server file list directly to the synchronized folder: missing or changed files are
 * downloaded in place, and entries the server no longer lists are deleted from disk.
 */
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace WorkflowForms
{
    public class DefaultFileTreeSynchronizer : FileTreeSynchronizer
    {
        public DefaultFileTreeSynchronizer(SourceFileDownloader downloader, string synchronizePath)
            :base(downloader, synchronizePath)
        {
        }

        protected override bool AllowCreateFolder
        {
            get
            {
                return true;
            }
        }

        protected override SourceItem CreateSourceItem(KeyValuePair<string, string> file)
        {
            return new SourceItem(file.Key, file.Value);
        }

        protected override string GetDownloadPath(string root)
        {
            // Downloads land in the synchronized folder itself, so the hash comparison and the
            // download target are the same tree.
            return root;
        }

        protected override async Task DownloadItem(SourceItem item, string downloadPath, string fileName)
        {
            if (!Directory.Exists(Path.GetDirectoryName(downloadPath + fileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(downloadPath + fileName));
            await downloader.DownloadItem(item, downloadPath + fileName);
        }

        protected override void RemoveItem(string path, bool isFolder)
        {
            // An entry already removed with its parent folder no longer exists as a file, so the
            // caller passes it as a folder and Directory.Delete throws; that exception is
            // swallowed along with any other.
            try
            {
                if (isFolder)
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
            }
            catch (Exception)
            {
                //just any exception. no matter.
            }
        }

        protected override void ReportProgress(int done, int all)
        {
            downloader.ReportProgress(done, all);
        }
    }
}

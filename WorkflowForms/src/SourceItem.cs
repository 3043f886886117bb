/*
 * One entry of a server file list: a relative path, its segments split on the platform separator,
 * and a hash, where a null hash marks a folder.
 */
using System.IO;

namespace WorkflowForms
{
    public struct SourceItem
    {
        public string path;
        public string[] pathArray;
        public string hash;
        public bool isBinary;

        /// <summary>
        /// Items built this way carry isBinary false.
        /// </summary>
        public SourceItem(string path, string hash)
            :this(path, hash, false)
        {
        }

        public SourceItem(string path, string hash, bool isBinary)
        {
            this.path = path;
            this.pathArray = this.path.Split(System.IO.Path.DirectorySeparatorChar);
            this.hash = hash;
            this.isBinary = isBinary;
        }

        public bool IsFolder()
        {
            return hash == null;
        }

        public override string ToString()
        {
            return path;
        }
    }

}

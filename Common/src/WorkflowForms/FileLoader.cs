using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.Loader;
using System;
using Xamarin.Forms;
using System.Linq;
using System.Drawing;

namespace WorkflowForms
{
    public static class FileLoader
    {
        public const string RESOURCE_PROTOCOL = "resource://";

        private static Stream LoadFromResource(string path) {

            string resPath = path.Substring(RESOURCE_PROTOCOL.Length);

            int i = resPath.IndexOf('/');
            if (i == -1)
                throw new ArgumentException(string.Format(global::Common.StringManager.GetLogString("file_path_assembly_not_set"), path));
            string fullAssemblyName = resPath.Substring(0, i);
            string fullResName = resPath.Replace('/', '.');

            // LoadFromAssemblyPath takes the assembly's name and finds it in the bin folder.
            // GetManifestResourceStream returns null if no resource has that name.
            Assembly asm = AssemblyLoadContext.Default.LoadFromAssemblyPath(fullAssemblyName);
            Stream stream = asm.GetManifestResourceStream(fullResName);
            return stream;
        }

        /// <summary>
        /// Every path lacking the prefix, even an empty or relative one, is treated as a disk file.
        /// </summary>
        public static bool IsFilePath(string path) {
            return !path.StartsWith(RESOURCE_PROTOCOL);
        }

        public static string GetResourceDirectory(string path) {
            return path.Remove(path.LastIndexOf('/'));
        }

        private static string WildCardToRegular(string value)
        {
            return "^" + Regex.Escape(value).Replace("\\*", ".*") + "$";
        }
        public static string[] GetResourceFiles(string path, string searchPattern)
        {
            string resPath = path.Substring(RESOURCE_PROTOCOL.Length);

            int i = resPath.IndexOf('/');
            string assemblyName = resPath.Substring(0, i);
            string prefix = resPath.Replace('/', '.');

            string pattern = prefix + "." + searchPattern;
            Regex regex = new Regex(WildCardToRegular(pattern));
            string[] resources = Assembly.Load(assemblyName).GetManifestResourceNames();
            
            return resources.Where(r => regex.IsMatch(r))
                .Select(r => {
                    string ri = r.Substring(prefix.Length);
                    int dotPos = ri.LastIndexOf('.');
                    if (dotPos == -1)
                        dotPos = ri.Length;
                    return path + ri.Substring(0, dotPos).Replace('.', '/') + ri.Substring(dotPos);
                }).ToArray();
        }

        public static Stream LoadFile(string path) {
            if (IsFilePath(path))
                return LoadFromFile(path);
            return LoadFromResource(path);
        }

        /// <summary>
        /// ReadWrite sharing lets the file open while another process writes it; the caller
        /// disposes the stream.
        /// </summary>
        private static Stream LoadFromFile(string path) { 
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public static ImageSource LoadImage(string imagePath) {
            // A disk path is converted implicitly from string; a resource is opened only when the
            // image source calls the factory.
            return IsFilePath(imagePath) ? imagePath : ImageSource.FromStream(() => LoadFromResource(imagePath));
        }

        public static Icon LoadIcon(string iconPath)
        {
            using (Stream stream = FileLoader.LoadFile(iconPath))
            {
                return new Icon(stream);
            }
        }
    }
}

using System.IO;
using System.Reflection;

namespace System.Runtime.Loader
{
    public class AssemblyLoadContext
    {
        /// <summary>
        /// BinDirectoryPath is static, so calling Initialize on any instance sets it for all of
        /// them.
        /// </summary>
        public static AssemblyLoadContext Default { get; private set; } = new AssemblyLoadContext();
        public static string BinDirectoryPath { get; private set; } = string.Empty;

        static bool initialized = false;

        public void Initialize(string binDirectoryPath)
        {
            BinDirectoryPath = binDirectoryPath;
            initialized = true;
        }

        /// <summary>
        /// A relative name is resolved against BinDirectoryPath and tried first as given, then with
        /// ".dll" added. If neither file exists, the name without ".dll" goes to Assembly.Load.
        /// </summary>
        public Assembly LoadFromAssemblyPath(string assemblyName)
        {
            string assemblyPath = assemblyName;
            if (!Path.IsPathRooted(assemblyPath))
            {
                assemblyPath = Path.Combine(BinDirectoryPath, assemblyPath);
            }
            if (!File.Exists(assemblyPath))
            {
                assemblyPath += ".dll";
            }
            if (File.Exists(assemblyPath))
            {
                return Assembly.LoadFrom(assemblyPath);
            }
            return Assembly.Load(Path.GetExtension(assemblyName) == ".dll" ? Path.GetFileNameWithoutExtension(assemblyName) : assemblyName);
        }
    }
}

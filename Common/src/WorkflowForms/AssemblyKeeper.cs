/*
 * Caches assemblies loaded from "<name>.dll" files into the default load context, together with
 * the types and ImageSource pictures found in them. Every lookup checks its static dictionary
 * first and fills it only on a miss, and nothing in the class removes entries, so results persist
 * for the process. GetAssembly is the single loading point that all other lookups go through.
 * Error texts come from StringManager.GetLogString.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xamarin.Forms;

namespace WorkflowForms
{
    public static class AssemblyKeeper
    {
        /// <summary>
        /// Name of the type whose static ImageSource properties are treated as the assembly's
        /// pictures.
        /// </summary>
        const string RESOURCES = "Resources";

        private static Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();
        /// <summary>
        /// Keyed by the type name exactly as passed to Assembly.GetType.
        /// </summary>
        private static Dictionary<(string assemblyName, string typeName), Type> types = new Dictionary<(string assemblyName, string typeName), Type>();
        /// <summary>
        /// Keyed by the short type.Name, filled for all attributed types of an assembly at once.
        /// </summary>
        private static Dictionary<(string assemblyName, string typeName), Type> attributedTypes = new Dictionary<(string assemblyName, string typeName), Type>();
        /// <summary>
        /// The key is the assembly name followed directly by the property name, with no separator.
        /// </summary>
        private static Dictionary<string, ImageSource> pictures = new Dictionary<string, ImageSource>();
        private static Dictionary<string, List<Type>> formObjectsTypes = new Dictionary<string, List<Type>>();

        /// <summary>
        /// On a miss, all pictures of the assembly are loaded before retrying; a name that is still
        /// absent throws KeyNotFoundException.
        /// </summary>
        public static ImageSource GetPicture(string assemblyName, string pictureName)
        {
            if (pictures.ContainsKey(assemblyName + pictureName))
                return pictures[assemblyName + pictureName];
            LoadPictures(assemblyName);
            return pictures[assemblyName + pictureName];
        }

        public static void LoadPictures(string assemblyName)
        {
            // First throws if the assembly has no type named Resources.
            var type = GetAssembly(assemblyName).GetTypes().First(x => x.Name == RESOURCES);
            // Only properties declared exactly as ImageSource are read, as static values; null
            // values are skipped.
            foreach (var curProperty in type.GetTypeInfo().DeclaredProperties.Where(p => p.PropertyType == typeof(ImageSource)))
                if (curProperty.GetValue(null) is ImageSource imgSrc)
                    pictures.Add(assemblyName + curProperty.Name, imgSrc);
        }

        /// <summary>
        /// Достает тип по атрибуту с помощью рефлексии и добавляет его в словарь attributedTypes
        /// </summary>
        public static Type GetTypeByAssembly(string assemblyName, string typeName, Type attributeType)
        {
            // The cache key ignores attributeType, so a name cached through one attribute is
            // returned for any attribute on later calls.
            if (attributedTypes.ContainsKey((assemblyName, typeName)))
                return attributedTypes[(assemblyName, typeName)];

            var types = GetAssemblyTypes(assemblyName);
            var typesWithAttribute = types.Where(x => x.GetCustomAttribute(attributeType) != null).ToList();
            // Every attributed type is cached, not only the one requested, so later requests for
            // other names skip the scan; the first type with a given short name wins.
            foreach (var type in typesWithAttribute)
                if (!attributedTypes.ContainsKey((assemblyName, type.Name)))
                    attributedTypes.Add((assemblyName, type.Name), type);

            // Throws KeyNotFoundException when no type carrying the attribute has this name.
            return attributedTypes[(assemblyName, typeName)];
        }

        private static List<Type> GetAssemblyTypes(string assemblyName)
        {
            // The list is built on the first call for an assembly and returned on every later call.
            if (formObjectsTypes.ContainsKey(assemblyName))
                return formObjectsTypes[assemblyName];

            var assembly = GetAssembly(assemblyName);
            if (assembly == null)
                throw new Exception(string.Format(StringManager.GetLogString("load_assembly_failed"), assemblyName));

            formObjectsTypes[assemblyName] = assembly.GetTypes().ToList();
            return formObjectsTypes[assemblyName];
        }

        public static Assembly GetAssembly(string assemblyName)
        {
            if (assemblies.ContainsKey(assemblyName))
                return assemblies[assemblyName];

            try
            {
                // The file name is the assembly name plus ".dll"; the assembly is cached only
                // after it loads successfully.
                var assembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyName + ".dll");
                if (assembly == null)
                    throw new Exception(string.Format(StringManager.GetLogString("load_assembly_failed"), assemblyName));
                assemblies.Add(assemblyName, assembly);
                return assembly;
            }
            catch (Exception e)
            {
                // Any load failure, including the null check above, is rethrown as a new exception
                // whose text includes the original error.
                throw new Exception(string.Format(StringManager.GetLogString("load_assembly_error"), assemblyName, e.ToPrettyString()));
            }
        }

        public static Type GetTypeByAssembly(string assemblyName, string typeName)
        {
            if (types.ContainsKey((assemblyName, typeName)))
                return types[(assemblyName, typeName)];

            var assembly = GetAssembly(assemblyName);
            if (assembly == null)
                throw new Exception(string.Format(StringManager.GetLogString("load_assembly_failed"), assemblyName));

            // Assembly.GetType returns null rather than throwing when the name does not match, and
            // a failed lookup is not cached.
            var type = assembly.GetType(typeName);
            if (type == null)
                throw new Exception(string.Format(StringManager.GetLogString("assembly_get_type_failed"), typeName, assemblyName));
            
            types.Add((assemblyName, typeName), type);
            return type;
        }
    }
}

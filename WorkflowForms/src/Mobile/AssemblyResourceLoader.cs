/*
 * Finds the first loaded assembly marked with AssemblyResourcesAttribute and copies its embedded
 * resources under "<assembly name>.WS." onto disk. LoadResources writes the app.settings.json
 * resource only when no config file exists, then calls WorkflowFormsApp.LoadAppParameters. After
 * that it extracts every WorkflowBin and WorkflowForm resource into the matching app directory,
 * turning dotted manifest names back into relative file paths. LoadResourceConfigFile copies only
 * the config resource, to ResourceConfigFilePath, whether or not that file already exists.
 */
using Portation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WorkflowForms.WorkflowServer;
using System.Reflection;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WorkflowForms.Mobile
{
    /// <summary>
    /// Marker only; the loader's constructor picks the first assembly in the current domain that
    /// carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class AssemblyResourcesAttribute : Attribute
    {
    }

    public class AssemblyResourceLoader
    {
        /// <summary>
        /// Manifest resource names use this character between folder segments and before the file
        /// extension.
        /// </summary>
        public const char RESOURCE_DIRECTORY_SEPARATOR = '.';

        /// <summary>
        /// Escape character in resource names: the character after it becomes a space for 'S', a
        /// '.' for 'P', and is kept literally otherwise; the escape itself is dropped.
        /// </summary>
        public const char RESOURCE_DIRECTORY_EARTH = '_';

        private readonly Assembly assembly;

        /// <summary>
        /// Null when no loaded assembly has the attribute, and then every load method returns
        /// without doing anything.
        /// </summary>
        private AssemblyResourceLoader()
        {
            assembly =
                AppDomain
                .CurrentDomain
                .GetAssemblies()
                .Where(a => a.GetCustomAttribute<AssemblyResourcesAttribute>() != null)
                .FirstOrDefault();
        }

        public static void LoadResourcesFromAssembly()
        {
            new AssemblyResourceLoader().LoadResources();
        }

        private void LoadResources()
        {
            if (assembly == null)
            {
                return;
            }
            string resourcePathBase = assembly.GetName().Name + RESOURCE_DIRECTORY_SEPARATOR + "WS" + RESOURCE_DIRECTORY_SEPARATOR;
            string configResourceName = resourcePathBase + "app.settings.json";
            string workflowBinResourceStart = resourcePathBase + "WorkflowBin" + RESOURCE_DIRECTORY_SEPARATOR;
            string workflowFormResourceStart = resourcePathBase + "WorkflowForm" + RESOURCE_DIRECTORY_SEPARATOR;
            List<string> resourceNames = assembly.GetManifestResourceNames().ToList();
            // An existing config file is left alone; the copy runs before LoadAppParameters, so a
            // first start has the file in place when parameters are loaded.
            if (!File.Exists(WorkflowFormsApp.ConfigFilePath))
            {
                foreach (var resourceName in resourceNames.Where(f => f == configResourceName))
                {
                    WriteFile(WorkflowFormsApp.ConfigFilePath, resourceName);
                }
            }
            WorkflowFormsApp.LoadAppParameters();
            // File.Create truncates existing files, so each run overwrites previously extracted
            // workflow files with the embedded versions.
            foreach (var resourceName in resourceNames.Where(f => f.StartsWith(workflowBinResourceStart)))
            {
                WriteFile(Path.Combine(WorkflowFormsApp.WorkflowBinDirectoryPath, GetResourceRelativePath(workflowBinResourceStart, resourceName, assembly.GetManifestResourceInfo(resourceName))), resourceName);
            }
            foreach (var resourceName in resourceNames.Where(f => f.StartsWith(workflowFormResourceStart)))
            {
                WriteFile(Path.Combine(WorkflowFormsApp.WorkflowFormDirectoryPath, GetResourceRelativePath(workflowFormResourceStart, resourceName, assembly.GetManifestResourceInfo(resourceName))), resourceName);
            }
        }

        /// <summary>
        /// Example: "a_Sb_Pc.txt" becomes "a b.c.txt" and "x__y" becomes "x_y"; a trailing lone
        /// underscore is dropped.
        /// </summary>
        private string UnescapeAssemblyResourceName(string name)
        {
            string result = string.Empty;
            bool replace = false;
            for (int j = 0; j < name.Length; j++)
            {
                char c = name[j];
                if(replace)
                {
                    if(c == 'S')
                    {
                        result += " ";
                    }
                    else if (c == 'P')
                    {
                        result += ".";
                    }
                    else
                    {
                        result += c;
                    }
                    replace = false;
                    continue;
                }
                else if (c == RESOURCE_DIRECTORY_EARTH)
                {
                    replace = true;
                    continue;
                }
                result += c;
            }
            return result;
        }

        /// <summary>
        /// Example: root "App.WS.WorkflowForm." and resource "App.WS.WorkflowForm.Sub.f_Pv1.json"
        /// give "Sub.f_Pv1.json", then "Sub/f_Pv1/json", then the last separator is restored to '.'
        /// giving "Sub/f_Pv1.json", and unescaping gives "Sub/f.v1.json". The root is used as a
        /// regex pattern, so its dots match any character.
        /// </summary>
        private string GetResourceRelativePath(string rootName, string resourcePath, ManifestResourceInfo info)
        {
            string relativePath = Regex.Replace(resourcePath, '^' + rootName, string.Empty).Replace(RESOURCE_DIRECTORY_SEPARATOR, Path.DirectorySeparatorChar);
            int lastSeparatorIndex = relativePath.LastIndexOf(Path.DirectorySeparatorChar);
            // Only the last dot counts as the extension, so an extensionless "Sub.readme" becomes
            // the file "Sub.readme" at the root, and a name with no separator is left whole.
            if (lastSeparatorIndex > 0)
            {
                relativePath =
                    relativePath.Remove(lastSeparatorIndex, 1).Insert(lastSeparatorIndex, RESOURCE_DIRECTORY_SEPARATOR.ToString());
            }
            return UnescapeAssemblyResourceName(relativePath);
        }

        private string WriteFile(string outPath, string resourceName)
        {
            // The output file is created before the resource stream is opened, and both streams
            // are disposed when the copy ends.
            using (Stream outStream = CreateFileWithDirectory(outPath))
            {
                using (Stream resourceStream = assembly.GetManifestResourceStream(resourceName))
                {
                    resourceStream.CopyTo(outStream);
                }
            }
            return outPath;
        }

        /// <summary>
        /// Creates any missing parent directories first; the caller owns and must dispose the
        /// returned stream.
        /// </summary>
        public static Stream CreateFileWithDirectory(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return File.Create(path);
        }

        public static void LoadResourceConfigFileFromAssembly()
        {
            new AssemblyResourceLoader().LoadResourceConfigFile();
        }

        /// <summary>
        /// Unlike LoadResources, this overwrites its target every time and does not load app
        /// parameters.
        /// </summary>
        public void LoadResourceConfigFile()
        {
            if (assembly == null)
            {
                return;
            }
            string resourcePathBase = assembly.GetName().Name + RESOURCE_DIRECTORY_SEPARATOR + "WS" + RESOURCE_DIRECTORY_SEPARATOR;
            string configResourceName = resourcePathBase + "app.settings.json";
            List<string> resourceNames = assembly.GetManifestResourceNames().ToList();
            foreach (var resourceName in resourceNames.Where(f => f == configResourceName))
            {
                WriteFile(WorkflowFormsApp.ResourceConfigFilePath, resourceName);
            }
        }
    }
}

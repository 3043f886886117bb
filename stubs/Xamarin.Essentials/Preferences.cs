// Stand-in for the device half of Xamarin.Essentials (the package ships only a reference build off a device): preferences kept in a file under the user's local application data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// One "key=value" line per preference, with backslash, newline and '=' escaped in keys and
    /// values. The file is read once and written on every change.
    /// </summary>
    public static class Preferences
    {
        private static readonly object sync = new object();
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "Xamarin.Essentials", "preferences.ini");

        public static string Get(string key, string defaultValue)
        {
            lock (sync)
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (sync)
            {
                var all = Load();
                // As on the devices, a null value removes the key.
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, all.Select(pair => Escape(pair.Key) + "=" + Escape(pair.Value)));
            }
        }

        private static Dictionary<string, string> Load()
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int separator = IndexOfSeparator(line);
                        if (separator > 0)
                            values[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
                    }
                }
            }
            return values;
        }

        private static string Escape(string text) =>
            text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("=", "\\=");

        private static string Unescape(string text)
        {
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i]);
                }
                else
                    result.Append(text[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// The first '=' that no backslash escapes.
        /// </summary>
        private static int IndexOfSeparator(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\')
                    i++;
                else if (line[i] == '=')
                    return i;
            }
            return -1;
        }
    }
}

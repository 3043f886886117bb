using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace FormObjects
{
    /// <summary>
    /// In debug mode, times named stages of form loading (from Start to Check of the same name) and appends
    /// each time to DebugTime.log in the debug folder. Outside debug mode it does nothing.
    /// </summary>
    public static class DebugTimeChecker
    {
        private const string LOG_FILE_NAME = "DebugTime.log";

        private static readonly Dictionary<string, Stopwatch> started = new Dictionary<string, Stopwatch>();
        private static bool isDebugMode;
        private static string debugPath;

        public static void Initialize(bool isDebugMode, string debugPath)
        {
            DebugTimeChecker.isDebugMode = isDebugMode;
            DebugTimeChecker.debugPath = debugPath;
        }

        public static void Start(string name)
        {
            if (!isDebugMode)
                return;

            lock (started)
                started[name] = Stopwatch.StartNew();
        }

        public static void Check(string name)
        {
            if (!isDebugMode)
                return;

            lock (started)
            {
                if (!started.TryGetValue(name, out Stopwatch stopwatch))
                    return;
                started.Remove(name);

                Directory.CreateDirectory(debugPath);
                File.AppendAllText(Path.Combine(debugPath, LOG_FILE_NAME), $"{DateTime.Now:s}\t{name}\t{stopwatch.ElapsedMilliseconds} ms{Environment.NewLine}");
            }
        }
    }
}

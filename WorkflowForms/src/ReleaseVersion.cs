/*
 * Exposes a release version and date as static, settable properties that the static constructor
 * sets once.
 */
using System;

namespace WorkflowForms
{
    public static class ReleaseVersion
    {
        public static Version Version { get; set; }
        public static DateTime Date { get; set; }

        static ReleaseVersion()
        {
            Version = new Version("1.0.0.130");
            Date = new DateTime(2024, 7, 15);
        }
    }
}

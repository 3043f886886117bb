namespace WorkflowForms
{
    /// <summary>
    /// The program's settings, kept as JSON in WorkflowFormsApp.ConfigFilePath. Text settings
    /// start empty, DebugPath starts null (forms then write their debug files to the temp folder).
    /// </summary>
    public class WorkflowFormsAppParameters
    {
        public string ServerUrl { get; set; } = string.Empty;

        public string DefaultServerUrl { get; set; } = string.Empty;

        public string StartFormFileName { get; set; } = string.Empty;

        public string AnonymousUserName { get; set; } = string.Empty;

        public string AnonymousPassword { get; set; } = string.Empty;

        public string MobileAppName { get; set; } = string.Empty;

        public bool IsDebugMode { get; set; }

        public string DebugPath { get; set; }
    }
}

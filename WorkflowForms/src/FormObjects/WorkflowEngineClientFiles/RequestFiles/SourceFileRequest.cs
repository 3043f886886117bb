namespace FormObjects.WorkflowEngineClientFiles.RequestFiles
{
    /// <summary>
    /// Asks the engine for one file of a mobile app: a form source or, with IsBinary, a binary.
    /// </summary>
    public class SourceFileRequest
    {
        /// <summary>
        /// Relative path as the engine's file list gives it.
        /// </summary>
        public string FilePath { get; set; }
        public bool IsBinary { get; set; }
        public string MobileAppName { get; set; }
    }
}

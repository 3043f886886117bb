using System.Collections.Generic;

namespace FormObjects.WorkflowEngineClientFiles.ResponseFiles
{
    /// <summary>
    /// The files of a mobile app as the engine holds them now.
    /// </summary>
    public class SourceFileList
    {
        /// <summary>
        /// Relative path to the lower-case hex MD5 of the file.
        /// </summary>
        public Dictionary<string, string> Files { get; set; }

        /// <summary>
        /// The engine's about version at the time of the list (what CurrentAboutVersion answers).
        /// </summary>
        public long AboutVersion { get; set; }
    }
}

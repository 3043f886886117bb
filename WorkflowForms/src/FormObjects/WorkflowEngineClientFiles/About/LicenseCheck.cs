using System;

namespace FormObjects.WorkflowEngineClientFiles.About
{
    /// <summary>
    /// The engine's answer about its licence.
    /// </summary>
    public class LicenseCheck
    {
        public bool Licensed { get; set; }

        /// <summary>
        /// The engine's own words on the licence (why it is refused).
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// When the licence ends; null for a licence without end.
        /// </summary>
        public DateTime? Expires { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}

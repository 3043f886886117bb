using System;
using Common;
using FormObjects.WorkflowEngineClientFiles.About;

namespace FormObjects.WorkflowEngineClientFiles
{
    /// <summary>
    /// The engine refused its licence, so the client may not work with it.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseCheck LicenseCheck { get; }

        public LicenseException(LicenseCheck licenseCheck)
            : base(StringManager.GetLogString("license_error") + " " + licenseCheck.Message)
        {
            LicenseCheck = licenseCheck;
        }
    }
}

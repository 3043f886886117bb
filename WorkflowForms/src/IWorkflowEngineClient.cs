using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FormObjects.WorkflowEngineClientFiles;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using FormObjects.WorkflowEngineClientFiles.ResponseFiles;

namespace WorkflowForms
{
    /// <summary>
    /// What the client asks of the workflow engine once the connection is open (EngineConnection.Client).
    /// </summary>
    public interface IWorkflowEngineClient
    {
        /// <summary>
        /// Set when the engine's licence ends soon; the start page warns about it.
        /// </summary>
        DateTime? LicenseExpiringDateTime { get; }

        Task<InformationResponse> GetInformation(string name);

        Task<SourceFileList> GetSourceFileList(string mobileAppName);

        Task<SourceFileList> GetBinaryFileList(string mobileAppName);

        Task<RemoteFileInfo> DownloadSourceFile(SourceFileRequest request);

        Task<UserFormInfoList> GetTableUserFormInfo();

        Task SetTableUserFormInfo(UserFormInfo formInfo);

        /// <summary>
        /// Name of each mobile app the engine offers to its display title.
        /// </summary>
        Task<Dictionary<string, string>> GetMobileApps();

        /// <summary>
        /// The engine's reply as it comes: {"result_code":0,"start_form":{"path":"..."}}.
        /// </summary>
        Task<string> GetMobileAppStartForm(string mobileAppName);
    }
}

using System.Collections.Generic;
using FormObjects.WorkflowEngineClientFiles.RequestFiles;

namespace FormObjects.WorkflowEngineClientFiles.ResponseFiles
{
    /// <summary>
    /// All form settings the engine keeps for the logged-on user.
    /// </summary>
    public class UserFormInfoList
    {
        public List<UserFormInfo> Forms { get; set; }
    }
}

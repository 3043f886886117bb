using System.Collections.Generic;

namespace FormObjects.WorkflowEngineClientFiles.RequestFiles
{
    /// <summary>
    /// The user's screen settings of one form, kept by the engine per user.
    /// </summary>
    public class UserFormInfo
    {
        public string Name { get; set; }
        public List<UserTableInfo> TablesInfo { get; set; }
    }
}

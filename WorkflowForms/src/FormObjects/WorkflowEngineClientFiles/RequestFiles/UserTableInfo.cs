using System.Collections.Generic;

namespace FormObjects.WorkflowEngineClientFiles.RequestFiles
{
    /// <summary>
    /// The user's settings of one table of a form: its columns, filter and sort.
    /// </summary>
    public class UserTableInfo
    {
        public string Name { get; set; }
        public List<UserColumnInfo> ColumnsInfo { get; set; }
        public string FilterInfo { get; set; }
        public string SortInfo { get; set; }
    }
}

namespace FormObjects.WorkflowEngineClientFiles.RequestFiles
{
    /// <summary>
    /// The user's settings of one table column. The table controls that fill it are plug-ins; the client only
    /// carries the list between them and the engine.
    /// </summary>
    public class UserColumnInfo
    {
    }
}

namespace FormObjects.WorkflowEngineClientFiles.ResponseFiles
{
    /// <summary>
    /// The engine's value of one named piece of information (e.g. CurrentAboutVersion).
    /// </summary>
    public class InformationResponse
    {
        public object Result { get; set; }
    }
}

using System.IO;

namespace FormObjects.WorkflowEngineClientFiles
{
    /// <summary>
    /// A file downloaded from the engine; the reader disposes the stream.
    /// </summary>
    public class RemoteFileInfo
    {
        public Stream FileByteStream { get; set; }
    }
}

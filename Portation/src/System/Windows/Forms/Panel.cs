namespace System.Windows.Forms
{
    /// <summary>
    /// Plain container: its view is the absolute layout that Control gives by default, so child
    /// controls are placed by their bounds.
    /// </summary>
    public class Panel : ScrollableControl
    {
        public Panel()
        {
        }
    }
}

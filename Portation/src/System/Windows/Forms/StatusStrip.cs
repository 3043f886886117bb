/*
 * A status strip that adds nothing to ToolStrip and starts with an empty item collection.
 */
namespace System.Windows.Forms
{
    public class StatusStrip : ToolStrip
    {
        public StatusStrip()
        {

        }
    }
}

/*
 * A separator strip item that adds no members to ToolStripItem.
 */
namespace System.Windows.Forms
{
    public class ToolStripSeparator : ToolStripItem
    {
        public ToolStripSeparator ()
        {

        }
    }
}

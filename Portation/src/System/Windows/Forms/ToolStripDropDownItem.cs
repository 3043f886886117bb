/*
 * Declares an abstract strip item with a read-only drop-down item collection, and a menu item
 * subclass that adds nothing to it.
 */
namespace System.Windows.Forms
{
    public abstract class ToolStripDropDownItem : ToolStripItem
    {
        public ToolStripItemCollection DropDownItems {get; }

        protected ToolStripDropDownItem ()
        {

        }
    }

    public class ToolStripMenuItem : ToolStripDropDownItem
    {
        public ToolStripMenuItem ()
        {

        }


    }
}

/*
 * Declares a label strip item and a status label subclass whose Spring flag is a plain stored
 * value.
 */
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class ToolStripLabel : ToolStripItem
    {
        public ToolStripLabel()
        {
        }
    }

    public class ToolStripStatusLabel : ToolStripLabel
    {
        public bool Spring {get; set;}

        public ToolStripStatusLabel()
        {
        }
    }
}

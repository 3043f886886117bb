/*
 * Abstract base for awaitable dialogs; its default ShowDialog returns null instead of a task.
 */
using System.Threading.Tasks;

namespace System.Windows.Forms
{
    public abstract class CommonDialog
    {
        protected CommonDialog()
        {
        }

        public virtual Task<DialogResult> ShowDialog()
        {
            return null;
        }
    }
}

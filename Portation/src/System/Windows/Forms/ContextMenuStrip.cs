/*
 * Shows the strip's items as an action sheet on the form's page and invokes the Click handlers of
 * the item the user picks.
 */
namespace System.Windows.Forms
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public class ContextMenuStrip : ToolStrip
    {
        public event CancelEventHandler Opening;

        public async void Show(Form form, string cancelText)
        {
            var itemsByText = new Dictionary<string, ToolStripItem>();
            foreach (ToolStripItem item in Items) {
                if (item.Text != null) {
                    // Items without text are left out, and with duplicate texts the later item
                    // replaces the earlier one.
                    itemsByText[item.Text] = item;
                }
            }

            if (itemsByText.Count > 0) {
                var action = await form.Page.DisplayActionSheet(null, cancelText, null, itemsByText.Keys.ToArray());
                // A null result or any choice that is not an item text, such as the cancel button,
                // clicks nothing.
                if (action != null && itemsByText.ContainsKey(action)) {
                    itemsByText[action].OnClick(new EventArgs());
                }
            }
        }
    }
}

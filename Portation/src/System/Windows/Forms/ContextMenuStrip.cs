namespace System.Windows.Forms
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Context menu shown as a native action sheet instead of a popup.
    /// </summary>
    public class ContextMenuStrip : ToolStrip
    {
        /// <summary>
        /// Never raised by Show.
        /// </summary>
        public event CancelEventHandler Opening;

        public async void Show(Form form, string cancelText)
        {
            // Keyed by text, so items with the same text collapse to the last one, and items with
            // null text are left out.
            var list = new Dictionary<string, ToolStripItem>();
            foreach (ToolStripItem item in Items) {
                if (item.Text != null) {
                    list[item.Text] = item;
                }
            }

            // With no titled items no sheet is shown.
            if (list.Count > 0) {
                var action = await form.Page.DisplayActionSheet(null, cancelText, null, list.Keys.ToArray());
                // Cancel or dismissal gives the cancel text or null, which match no item, so no
                // click fires.
                if (action != null && list.ContainsKey(action)) {
                    list[action].OnClick(new EventArgs());
                }
            }
        }
    }
}

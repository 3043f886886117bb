/*
 * A base strip that creates its item collection in the constructor, from an empty array or from
 * the given items, and keeps its layout properties as plain values.
 */
namespace System.Windows.Forms
{
    public class ToolStrip : ScrollableControl
    {
        public ToolStrip()
        {
            Items = new ToolStripItemCollection(this, new ToolStripItem[]{});
        }

        /// <summary>
        /// Because of params, callers can pass items one by one or as an array; passing none gives
        /// an empty array.
        /// </summary>
        public ToolStrip (params ToolStripItem[] items)
        {
            Items = new ToolStripItemCollection(this, items);
        }

        public override Xamarin.Forms.Rectangle DisplayRectangle {
            get;
        }

        public override bool AllowDrop {get; set;}

        /// <summary>
        /// The protected setter lets subclasses replace the collection, while outside code can only
        /// read it.
        /// </summary>
        public virtual ToolStripItemCollection Items { get; protected set; }

        public override bool AutoSize { get; set; }
      protected override System.Drawing.Size DefaultSize { get; }
    }
}

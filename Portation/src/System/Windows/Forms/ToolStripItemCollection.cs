/*
 * Stores strip items in the inherited inner list. Add overloads create an item from an image,
 * optionally with text and a click handler, and Clear empties the list. Also declares a host item
 * that wraps a control given at construction.
 */
namespace System.Windows.Forms
{
    using Xamarin.Forms;

    public class ToolStripItemCollection : ArrangedElementCollection
    {
        public ToolStripItemCollection(ToolStrip owner, ToolStripItem[] value)
        {
        }

        public virtual ToolStripItem this[int index] {
            get => null;
        }

        public virtual ToolStripItem this[string key] {
            get => null;
        }

        public override bool IsReadOnly { get; }

        public ToolStripItem Add(string text, ImageSource image, EventHandler onClick)
        {
            // Built on the image overload, so the item is already in the list before its text and
            // handler are set.
            var value = Add(image);
            value.Text = text;
            value.Click += onClick;
            return value;
        }

        public int Add(ToolStripItem value)
        {
            return InnerList.Add(value);
        }

        public ToolStripItem Add(ImageSource image)
        {
            var value = new ToolStripItem { ImageSource = image };
            // Unlike Add(ToolStripItem), this returns the new item rather than its index, so
            // callers can configure it.
            InnerList.Add(value);
            return value;
        }

        public virtual void Clear()
        {
            InnerList.Clear();
        }
    }


    public class ToolStripControlHost : ToolStripItem
    {
        public ToolStripControlHost(Control c)
        {
            this.Control = c;
        }

        public Control Control { get; private set; }
    }
}

/*
 * Describes one strip entry through plain settable properties for text, image, font, color, size
 * and layout, plus a Click event raised by OnClick. Nothing here reacts when a property changes.
 * Other code reads the values and calls OnClick, as the context menu does when the user picks an
 * item.
 */
using System.Drawing;
using System.Resources;

using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class ToolStripItem
    {
        public Xamarin.Forms.Color ImageTransparentColor { get; set; }

        public virtual ImageSource ImageSource { get; set; }

        public int Height { get; set; }

        public virtual Portation.Font Font { get; set; }

        public virtual Xamarin.Forms.Color ForeColor { get; set; }

        public virtual bool Enabled {get; set;}

        public virtual ImageLayout BackgroundImageLayout { get; set; }

        public virtual ImageSource BackgroundImage {get; set;}

        public int Width {get; set;}

        public bool Visible {get; set;}

        public string ToolTipText {get; set;}

        public virtual ContentAlignment TextAlign {get; set;}

        public virtual string Text {get; set;}

        public object Tag {get; set;}

        public virtual System.Drawing.Size Size {get; set;}

        public virtual bool Selected
        {
            get;
        }

        public event EventHandler Click;

        /// <summary>
        /// Public so code outside the item can fire it; does nothing when no handler is attached.
        /// </summary>
        public void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        public bool RightToLeftAutoMirrorImage { get; set; }

        public string Name { get; set; }
    }
}

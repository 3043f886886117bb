/*
 * Declares event data for owner-drawn list items, covering graphics, font, bounds, index, state
 * and colors, plus virtual hooks for drawing the background and focus rectangle.
 */
using System.Drawing;

namespace System.Windows.Forms
{
    public class DrawItemEventArgs : EventArgs
    {
        public DrawItemEventArgs(Graphics graphics, Xamarin.Forms.Font font, Xamarin.Forms.Rectangle rect, int index, DrawItemState state)
        {
        }

        public DrawItemEventArgs(Graphics graphics, Xamarin.Forms.Font font, Xamarin.Forms.Rectangle rect, int index, DrawItemState state, Xamarin.Forms.Color foreColor, Xamarin.Forms.Color backColor)
        {
        }

        /// <summary>
        /// Starts as null; the ! only silences the nullable warning.
        /// </summary>
        public Graphics Graphics { get; } = null!;
        public Xamarin.Forms.Font Font { get; }
        public Xamarin.Forms.Rectangle Bounds { get; }
        public int Index { get; }
        public DrawItemState State { get;  }
        public Xamarin.Forms.Color ForeColor { get;  }
        public Xamarin.Forms.Color BackColor { get;  }

        /// <summary>
        /// Has an empty body; subclasses can override it to draw.
        /// </summary>
        public virtual void DrawBackground()
        {
        }

        public virtual void DrawFocusRectangle()
        {
        }
    }
}

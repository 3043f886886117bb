/*
 * Wraps a Portation.CustomLabel in a Windows Forms–style Label control, so callers set Text, font,
 * color and TextAlign while the values live on the inner Xamarin.Forms view. The constructor
 * creates the inner label and adds it to InnerViews, and View returns that same instance, so every
 * property here reads and writes one object. TextAlign translates between the nine-cell
 * System.Drawing.ContentAlignment grid and the separate horizontal and vertical
 * Xamarin.Forms.TextAlignment values, with one private overload for each direction.
 */
using System.Windows.Forms;
using Portation;
using Xamarin.Forms;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace System.Windows.Forms
{
    public class Label : Control
    {
        /// <summary>
        /// Protected so subclasses can change decorations and colors on the same view this class
        /// shows.
        /// </summary>
        protected CustomLabel label;
        public override View View => label;
        public Label() : base()
        {
            label = new CustomLabel();
            // Registered with the base control's InnerViews right after creation; View returns
            // this same instance.
            InnerViews.Add(label);
        }

        /// <summary>
        /// Font and fore color are kept only on the inner label, so reading them back returns
        /// whatever the label currently holds.
        /// </summary>
        protected override Portation.Font FontInternal { get => label.Font; set => label.Font = value; }
        protected override Xamarin.Forms.Color ForeColorInternal { get => label.TextColor; set => label.TextColor = value; }
        public override ImageLayout BackgroundImageLayout { get; set; }
        /// <summary>
        /// The setter writes both alignments onto the inner label, and the getter rebuilds a
        /// ContentAlignment from those two values each time it is read.
        /// </summary>
        public virtual ContentAlignment TextAlign { get
            { return ConvertTextAlignment(label.HorizontalTextAlignment, label.VerticalTextAlignment); }
                                                    set { ConvertTextAlignment(value); }
                                                    }

        /// <summary>
        /// ContentAlignment values form a grid where the row scales the value (Top 1, Middle 16,
        /// Bottom 256) and the column is 1, 2 or 4, so the product picks one cell. Example:
        /// vertical Center (16) with horizontal End (4) gives 64, MiddleRight; vertical End (256)
        /// with horizontal Center (2) gives 512, BottomCenter.
        /// </summary>
        private ContentAlignment ConvertTextAlignment(Xamarin.Forms.TextAlignment horizontalAlignment, Xamarin.Forms.TextAlignment verticalAlignment)
        {
            var rowFactor = verticalAlignment switch
            {
                Xamarin.Forms.TextAlignment.Start => 1,
                Xamarin.Forms.TextAlignment.Center => 16,
                Xamarin.Forms.TextAlignment.End => 256,
                _ => 16,
            };
            // Vertical falls back to the middle row, while an unmatched horizontal value gives 0,
            // making the product 0, which is no named ContentAlignment member.
            var columnFactor = horizontalAlignment switch
            {
                Xamarin.Forms.TextAlignment.Start => 1,
                Xamarin.Forms.TextAlignment.Center => 2,
                Xamarin.Forms.TextAlignment.End => 4,
                _ => 0,
            };
            return (ContentAlignment)(rowFactor * columnFactor);
        }
        private void ConvertTextAlignment(ContentAlignment contentAlignment)
        {
            // Each of the nine named cells sets vertical then horizontal alignment; any other
            // value, including zero or combined flags, falls to the default and becomes
            // middle-left.
            switch (contentAlignment)
            {
                case ContentAlignment.TopLeft:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    break;
                case ContentAlignment.TopCenter:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    break;
                case ContentAlignment.TopRight:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    break;
                case ContentAlignment.MiddleLeft:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    break;
                case ContentAlignment.MiddleCenter:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    break;
                case ContentAlignment.MiddleRight:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    break;
                case ContentAlignment.BottomLeft:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    break;
                case ContentAlignment.BottomCenter:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    break;
                case ContentAlignment.BottomRight:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End;
                    break;
                default:
                    label.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                    label.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start;
                    break;
            }
        }

        public override string Text { get => label.Text; set => label.Text = value; }
        protected override System.Drawing.Size DefaultSize { get; }
        protected override ImeMode DefaultImeMode { get; }
    }
}

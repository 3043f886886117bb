/*
 * Gives button controls a shared foreground Image and the Windows Forms button surface: alignment,
 * border and flat-style properties, plus the usual input and paint overrides. The constructor
 * creates the Image centred and registers it in InnerViews. A derived class places the Image in
 * its own layout and wires that layout's SizeChanged to ButtonSizeChanged, as Button does.
 * ImageAlign keeps the chosen ContentAlignment and turns it into layout options on the Image, and
 * ButtonSizeChanged scales the Image to a fixed share of the control's height.
 */
using System.Drawing;

using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Image = Xamarin.Forms.Image;
using Size = System.Drawing.Size;

namespace System.Windows.Forms
{
    public abstract class ButtonBase : Control
    {
        /// <summary>
        /// The fraction of the control's height that the foreground image asks for. At 0.7, a
        /// button 100 units high requests an image 70 units high.
        /// </summary>
        protected const double IMAGE_SIZE_RATE = 0.7;
        /// <summary>
        /// The foreground image. Its placement and size are set here, but a derived class chooses
        /// its parent by adding it to its own layout.
        /// </summary>
        protected Image Image { get; set; }

        private ContentAlignment imageAlign = ContentAlignment.MiddleCenter;

        protected ButtonBase()
        {
            Image = new Image()
            {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
            };

            InnerViews.Add(Image);
            // The appearance object is given this control as its owner.
            FlatAppearance = new FlatButtonAppearance(this);
        }

        public class ButtonBaseAccessibleObject
        {
            public ButtonBaseAccessibleObject (Control owner) 
            { 
            }
        }


        public FlatButtonAppearance FlatAppearance { get; set; }
        public virtual double BorderSize { get; set; }
        public virtual Color BorderColor { get; set; }
        public virtual Color MouseDownBackColor { get; set; }

        public virtual ImageSource ImageSource 
        { 
            get => Image.Source;
            set => Image.Source = value;
        }
        /// <summary>
        /// Stores the alignment and moves the Image straight away through SetImageAlign.
        /// </summary>
        public virtual ContentAlignment ImageAlign 
        {
            get => imageAlign;
            set
            {
                imageAlign = value;
                SetImageAlign(value);
            }
        }

        [Obsolete("Сохранено для обратной совместимости со старыми бинарниками.")]
        public FlatStyle FlatStyle { get; set; }

        public override string Text { get; set; }
        public virtual ContentAlignment TextAlign { get; set; }
        public override bool AutoSize { get; set; }

        protected override Size DefaultSize { get; }
        protected override ImeMode DefaultImeMode { get; }

        protected override void OnEnabledChanged(EventArgs e)
        {
        }

        protected override void OnGotFocus(EventArgs e)
        {
        }

        protected override void OnKeyDown(KeyEventArgs kevent)
        {
        }

        protected override void OnKeyUp(KeyEventArgs kevent)
        {
        }

        protected override void OnLostFocus(EventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs mevent)
        {
        }

        protected override void OnMouseEnter(EventArgs eventargs)
        {
        }

        protected override void OnMouseLeave(EventArgs eventargs)
        {
        }

        protected override void OnMouseMove(MouseEventArgs mevent)
        {
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
        }

        protected override void OnParentChanged(EventArgs e)
        {
        }

        protected override void OnTextChanged(EventArgs e)
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
        }

        protected void ResetFlagsandPaint()
        {
        }

        /// <summary>
        /// Sets layout options on the Image rather than text alignment, so the placement takes
        /// effect inside a parent that honours those options, such as Button's grid cell.
        /// </summary>
        protected void SetImageAlign(ContentAlignment contentAlignment)
        {
            var (vertical, horizontal) = ImageAlignConvert(contentAlignment);

            Image.VerticalOptions = vertical;
            Image.HorizontalOptions = horizontal;
        }
        /// <summary>
        /// Reads the row and column parts of the name the same way as Button's label converter, but
        /// yields LayoutOptions, so BottomLeft gives (End, Start). Values outside the nine cases
        /// fall back to middle-left.
        /// </summary>
        private (LayoutOptions vertical, LayoutOptions horizontal) ImageAlignConvert(System.Drawing.ContentAlignment value)
        {
            switch (value)
            {
                case ContentAlignment.TopLeft:
                    return (LayoutOptions.Start, LayoutOptions.Start);
                case ContentAlignment.TopCenter:
                    return (LayoutOptions.Start, LayoutOptions.Center);
                case ContentAlignment.TopRight:
                    return (LayoutOptions.Start, LayoutOptions.End);
                case ContentAlignment.MiddleLeft:
                    return (LayoutOptions.Center, LayoutOptions.Start);
                case ContentAlignment.MiddleCenter:
                    return (LayoutOptions.Center, LayoutOptions.Center);
                case ContentAlignment.MiddleRight:
                    return (LayoutOptions.Center, LayoutOptions.End);
                case ContentAlignment.BottomLeft:
                    return (LayoutOptions.End, LayoutOptions.Start);
                case ContentAlignment.BottomCenter:
                    return (LayoutOptions.End, LayoutOptions.Center);
                case ContentAlignment.BottomRight:
                    return (LayoutOptions.End, LayoutOptions.End);
                default:
                    return (LayoutOptions.Center, LayoutOptions.Start);
            }
        }

        /// <summary>
        /// Sets the image height to 0.7 of the control's height and keeps the image's aspect ratio:
        /// the new width is the current width times the ratio of the new height to the current
        /// height. With Height 100 and an image currently 40 wide and 20 high, HeightRequest is 70
        /// and WidthRequest is 40 × 70 / 20 = 140.
        /// </summary>
        protected virtual void ButtonSizeChanged(object sender, EventArgs e)
        {
            Image.HeightRequest = IMAGE_SIZE_RATE * Height;
            // The divisor is clamped to at least 1, so an image whose height is still zero does
            // not cause a division by zero.
            Image.WidthRequest = Image.Width * (IMAGE_SIZE_RATE * Height / Math.Max(Image.Height, 1));
        }
    }
}

/*
 * Builds a button out of Xamarin.Forms views. A Frame draws the background colour, border and
 * corner, and holds a one-cell Grid in which a background image, the base class's foreground Image
 * and a text label are stacked. Windows Forms style properties are translated as they are set: a
 * ContentAlignment becomes label text alignment, an ImageLayout becomes an image Aspect, and an
 * orientation name becomes a rotation of the grid. The grid's SizeChanged event drives
 * ButtonSizeChanged, which resizes both images after each layout pass. The frame is the root the
 * control exposes as its View.
 */
using System;
using System.Drawing;

using Xamarin.Forms;
using View = Xamarin.Forms.View;
using Image = Xamarin.Forms.Image;

namespace System.Windows.Forms
{
    public class Button : ButtonBase
    {
        /// <summary>
        /// Holds the last orientation parsed by ContentOrientation. It keeps the enum's default
        /// value until that setter runs.
        /// </summary>
        private Portation.Customs.DeviceOrientation contentOrientation;
        /// <summary>
        /// Backing value for TextAlign; it matches the centred alignment the label is given in the
        /// constructor.
        /// </summary>
        private ContentAlignment textAlign = ContentAlignment.MiddleCenter;
        /// <summary>
        /// Backing value for BackgroundImageLayout. The image's Aspect changes only when the setter
        /// runs, not from this initial value.
        /// </summary>
        private ImageLayout backgroundImageLayout = ImageLayout.Center;

        private Image buttonBackgroundImage;
        private Portation.CustomLabel buttonText;
        private Xamarin.Forms.Frame button;
        private Xamarin.Forms.Grid buttonLayout;

        public override View View => button;

        public Button()
        {
            // The label fills the whole cell and centres its text, which matches the MiddleCenter
            // default of textAlign.
            buttonText = new Portation.CustomLabel()
            {
                Margin = 0,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
            };

            // The background image starts at the left of the cell. ButtonSizeChanged later
            // requests the full control size for it so that it covers the cell.
            buttonBackgroundImage = new Image()
            {
                VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
            };

            // A single star row and a single star column put all three children in one cell, so
            // they overlap. Children added later are drawn above earlier ones, which keeps the
            // text on top of both images.
            buttonLayout = new Xamarin.Forms.Grid
            {
                RowSpacing = 0d,
                ColumnSpacing = 0d,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                },
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    }
                },
                Children =
                {
                    { buttonBackgroundImage, 0, 0 },
                    { Image, 0, 0 },
                    {buttonText, 0, 0 }
                }
            };

            // The frame supplies the padding and the background, plus the border and corner set
            // through BorderColor and BorderCorner.
            button = new Xamarin.Forms.Frame()
            {
                HasShadow = false,
                Padding = 5,
                Content = buttonLayout,
                BackgroundColor = BackColor,
            };

            // The label binds its IsEnabled to the frame's IsEnabled, so enabling or disabling the
            // frame carries through to the text.
            buttonText.BindingContext = button;
            buttonText.SetBinding(VisualElement.IsEnabledProperty, nameof(VisualElement.IsEnabled));
            // Size changes are taken from the inner grid, which is the area the images actually
            // fill.
            buttonLayout.SizeChanged += ButtonSizeChanged;

            // The label and the frame are registered in InnerViews next to the Image that the base
            // constructor added.
            InnerViews.Add(buttonText);
            InnerViews.Add(button);
        }

        protected override void ButtonSizeChanged(object sender, EventArgs e)
        {
            // The base call sizes the foreground image first. The background image is then asked
            // to take the control's full Height and Width.
            base.ButtonSizeChanged(sender, e);

            buttonBackgroundImage.HeightRequest = Height;
            buttonBackgroundImage.WidthRequest = Width;
        }

        /// <summary>
        /// Returns (vertical, horizontal) alignment. The row part of the name picks Start, Center
        /// or End vertically and the column part picks it horizontally, so TopRight gives (Start,
        /// End). Any value outside the nine named cases falls back to middle-left.
        /// </summary>
        private (TextAlignment verticalAlign, TextAlignment horizontalAlign) LabelAlignConvert(System.Drawing.ContentAlignment value)
        {
            switch (value)
            {
                case ContentAlignment.TopLeft:
                    return (TextAlignment.Start, TextAlignment.Start);
                case ContentAlignment.TopCenter:
                    return (TextAlignment.Start, TextAlignment.Center);
                case ContentAlignment.TopRight:
                    return (TextAlignment.Start, TextAlignment.End);
                case ContentAlignment.MiddleLeft:
                    return (TextAlignment.Center, TextAlignment.Start);
                case ContentAlignment.MiddleCenter:
                    return (TextAlignment.Center, TextAlignment.Center);
                case ContentAlignment.MiddleRight:
                    return (TextAlignment.Center, TextAlignment.End);
                case ContentAlignment.BottomLeft:
                    return (TextAlignment.End, TextAlignment.Start);
                case ContentAlignment.BottomCenter:
                    return (TextAlignment.End, TextAlignment.Center);
                case ContentAlignment.BottomRight:
                    return (TextAlignment.End, TextAlignment.End);
                default:
                    return (TextAlignment.Center, TextAlignment.Start);
            }
        }
        /// <summary>
        /// Stretch fills the area and may distort the image. Zoom and every other layout, Center
        /// included, keep the aspect ratio with AspectFit.
        /// </summary>
        private void SetBackgroundImageAlign(ImageLayout imageLayout)
        {
            switch (imageLayout)
            {
                case ImageLayout.Stretch:
                    buttonBackgroundImage.Aspect = Aspect.Fill;
                    break;
                case ImageLayout.Zoom:
                    buttonBackgroundImage.Aspect = Aspect.AspectFit;
                    break;
                default:
                    buttonBackgroundImage.Aspect = Aspect.AspectFit;
                    break;
            }
        }
        private void SetTextAlign(ContentAlignment contentAlignment)
        {
            var (vertical, horizontal) = LabelAlignConvert(contentAlignment);
            buttonText.VerticalTextAlignment = vertical;
            buttonText.HorizontalTextAlignment = horizontal;
        }

        #region [ Overrides ]

        /// <summary>
        /// The setter stores the colour in the base and then copies it to the frame, which is what
        /// actually paints the background.
        /// </summary>
        public override Xamarin.Forms.Color BackColor 
        { 
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                button.BackgroundColor = BackColor;
            }
        }
        /// <summary>
        /// Stores the value and realigns the label at once. Reading TextAlign returns what was set,
        /// even for values the converter maps to its fallback.
        /// </summary>
        public override ContentAlignment TextAlign 
        { 
            get => textAlign;
            set
            {
                textAlign = value;
                SetTextAlign(value);
            }
        }
        /// <summary>
        /// Reads and writes the background image's source directly, with no separate field.
        /// </summary>
        public override ImageSource BackgroundImage 
        { 
            get => buttonBackgroundImage.Source;
            set => buttonBackgroundImage.Source = value;
        }
        public override ImageLayout BackgroundImageLayout 
        {
            get => backgroundImageLayout;
            set
            {
                backgroundImageLayout = value;
                SetBackgroundImageAlign(value);
            }
        }
        public override string Text
        {
            get => buttonText.Text;
            set => buttonText.Text = value;
        }
        public override Xamarin.Forms.Color BorderColor
        {
            get => button.BorderColor;
            set => button.BorderColor = value;
        }
        /// <summary>
        /// Font and text colour live on the label itself; the base class reaches them through these
        /// internal properties.
        /// </summary>
        protected override Portation.Font FontInternal
        {
            get => buttonText.Font;
            set => buttonText.Font = value;
        }
        protected override Xamarin.Forms.Color ForeColorInternal
        {
            get => buttonText.TextColor;
            set => buttonText.TextColor = value;
        }

        #endregion

        #region [ Additional ]

        /// <summary>
        /// CornerRadius on the frame is a float, and the getter truncates it toward zero, so 4.7
        /// reads back as 4.
        /// </summary>
        public int BorderCorner
        {
            get => (int)button.CornerRadius;
            set => button.CornerRadius = value;
        }

        /// <summary>
        /// Takes an orientation name, parses it to DeviceOrientation and rotates the inner grid:
        /// Portrait 0, LandscapeRight 90, LandscapeLeft -90, PortraitUpsideDown 180 degrees, and
        /// any other value 0. Enum.Parse runs first and throws on a name that is not in the enum,
        /// so in that case neither the rotation nor the stored orientation changes. The frame
        /// itself is not rotated, so its border stays in place while its contents turn.
        /// </summary>
        public string ContentOrientation 
        {
            get => Enum.GetName(typeof(Portation.Customs.DeviceOrientation), contentOrientation);
            set
            {
                var orientation = Enum.Parse<Portation.Customs.DeviceOrientation>(value);
                int rotation = orientation switch
                {
                    Portation.Customs.DeviceOrientation.Portrait => 0,
                    Portation.Customs.DeviceOrientation.LandscapeRight => 90,
                    Portation.Customs.DeviceOrientation.LandscapeLeft => -90,
                    Portation.Customs.DeviceOrientation.PortraitUpsideDown => 180,
                    _ => 0
                };

                buttonLayout.Rotation = rotation;

                contentOrientation = orientation;
            }
        }

        #endregion
    }
}

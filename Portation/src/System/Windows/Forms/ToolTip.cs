/*
 * Extension methods that attach help and validation hints to a Control as labels. The simple form
 * puts a small "?" label at the control's right edge, stores it as control.Hint, shows and hides
 * it with the control, and opens a tooltip with the caption when tapped. The validation form
 * places the caption as a label above, beside or below the control, in the validation control's
 * parent. It replaces earlier hints for the same control and is visible while the validation
 * control is visible. SetAlignmentProperties applies the chosen size, position and text alignment.
 */
using Portation.Customs;
using System.Drawing;
using System.Linq;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public static class ToolTip
    {
        private const int VALIDATION_WIDTH = 20;
        private const int VALIDATION_FLAT_WIDTH = 3;
        private const int SPACE = 5;
        private const int HINT_WIDTH = 10;
        private const int HINT_HEIGHT = 20;
        /// <summary>
        /// The lower bound on a wrapped hint's height, as a multiple of the measured height.
        /// </summary>
        private const double VALIDATION_SAFE_COEFF = 1.5;

        public static string GetToolTip(this Control control)
        {
            // Gives null when no hint was set.
            return control.Hint?.Text;
        }

        public static void ApplyHintStyle(this Control control)
        {
            // Needs a hint already set, since Hint is dereferenced without a check. The hint gets
            // the control's fore colour at 70% of its alpha.
            control.Hint.ForeColor = control.ForeColor.MultiplyAlpha(0.7);
        }

        public static void SetToolTip(this Control control, string caption)
        {
            // Position comes from the control's Right and Top at call time.
            var button = new Label
            {
                Width = HINT_WIDTH,
                Height = HINT_HEIGHT,
                Left = control.Right,
                Top = control.Top,
                Text = "?"
            };

            var view = (Xamarin.Forms.Label)button.View;

            view.HorizontalTextAlignment = TextAlignment.Center;
            view.VerticalTextAlignment = TextAlignment.Center;

            // Binds IsVisible to the IsVisible of the binding context, the control's native view,
            // so the "?" shows and hides with the control.
            view.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            view.BindingContext = control.View;

            // Each tap passes the caption captured here to Tooltip.Show.
            view.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() => Tooltip.Show(caption, true)) });

            control.Hint = button;
        }

        public static void SetToolTip(this Control control, Control validation, string caption, ContentAlignment alignment, string validationType)
        {
            // The asterisk type uses the validation control's fore colour; other types use its
            // back colour. Tag holds the target control so later calls can find and remove this
            // label.
            var hint = new Label
            {
                Font = validation.Font,
                ForeColor = validationType == "Asterisk" ? validation.ForeColor : validation.BackColor,
                Text = caption,
                Top = control.Top,
                Tag = control
            };

            var view = (Portation.CustomLabel)hint.View;

            view.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
            view.BindingContext = validation.View;

            // Needs validation.Parent to be non-null. ToList copies the matches first, so removing
            // from Controls does not disturb the enumeration. Repeated calls for the same control
            // replace its hint instead of stacking it.
            foreach (var item in validation.Parent.Controls.InnerList.Cast<Control>().Where(sibling => sibling.Tag == control).ToList())
            {
                validation.Parent.Controls.Remove(item);
            }

            validation.Parent.Controls.Add(hint);

            hint.SendToBack();

            // Measures the label against its current Width and Height and keeps the minimum size.
            // The sizes below are built from it.
            var hintSize = view.Measure(hint.Width, hint.Height).Minimum;

            // The asterisk type adds a right-side margin only. Other types shift left-side hints
            // by the flat indicator width.
            int workAreaDelta = validationType == "Asterisk" ? 0 : VALIDATION_FLAT_WIDTH;
            int margin = validationType == "Asterisk" ? VALIDATION_WIDTH : 0;

            // Height estimate for a hint wrapped to the control's width: measured height times
            // measured width times caption length, divided by control width, but at least 1.5
            // measured heights. Example: height 20, width 10, 40 characters and control width 200
            // give 8000/200 = 40, above 30, so 40. The caption must not be null.
            int calcHintHeight() => (int)Math.Max((hintSize.Height * hintSize.Width * caption.Length / control.Width), hintSize.Height * VALIDATION_SAFE_COEFF);

            // Top cases put the hint just above the control, middle cases beside it at the
            // control's height, and bottom and unmatched cases just below. Each vertical text
            // alignment faces the control.
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Top - calcHintHeight(), TextAlignment.End, TextAlignment.Start);
                    break;

                case ContentAlignment.TopCenter:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Top - calcHintHeight(), TextAlignment.End, TextAlignment.Center);
                    break;

                case ContentAlignment.TopRight:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Top - calcHintHeight(), TextAlignment.End, TextAlignment.End);
                    break;

                case ContentAlignment.MiddleLeft:
                    // The measured width is truncated to int before it is multiplied. With width
                    // 8.6 and 5 characters the hint is 40 wide, so Left is control.Left - 40 - 5 -
                    // workAreaDelta.
                    SetAlignmentProperties(hint, (int)hintSize.Width * caption.Length, control.Height, control.Left - (int)hintSize.Width * caption.Length - SPACE - workAreaDelta, control.Top, TextAlignment.Center, TextAlignment.End);
                    break;

                case ContentAlignment.MiddleRight:
                    SetAlignmentProperties(hint, (int)hintSize.Width * caption.Length, control.Height, control.Right + SPACE + margin, control.Top, TextAlignment.Center, TextAlignment.Start);
                    break;

                case ContentAlignment.BottomLeft:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Bottom, TextAlignment.Start, TextAlignment.Start);
                    break;

                case ContentAlignment.BottomCenter:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Bottom, TextAlignment.Start, TextAlignment.Center);
                    break;

                case ContentAlignment.BottomRight:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Bottom, TextAlignment.Start, TextAlignment.End);
                    break;

                default:
                    SetAlignmentProperties(hint, control.Width, calcHintHeight(), control.Left, control.Bottom, TextAlignment.Start, TextAlignment.Start);
                    break;
            }
        }

        /// <summary>
        /// Parameters are vertical then horizontal alignment, the reverse of the order in which
        /// they are applied.
        /// </summary>
        private static void SetAlignmentProperties(Label hint, int width, int height, int left, int top, TextAlignment verticalAlignment, TextAlignment horizontalAlignment)
        {
            hint.Width = width;
            hint.Height = height;
            hint.Left = left;
            hint.Top = top;
            (hint.View as Xamarin.Forms.Label).HorizontalTextAlignment = horizontalAlignment;
            (hint.View as Xamarin.Forms.Label).VerticalTextAlignment = verticalAlignment;
        }
    }
}

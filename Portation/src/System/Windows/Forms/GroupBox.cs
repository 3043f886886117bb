/*
 * Builds a captioned group: a label stacked above a borderless-padded Frame that holds an
 * AbsoluteLayout. The outer stack is the control's View, while child views go into the inner
 * AbsoluteLayout. Text, foreground colour and font are all redirected to the caption label.
 */
using System.Collections.Generic;
using View = Xamarin.Forms.View;
using AbsoluteLayout = Xamarin.Forms.AbsoluteLayout;
using Color = Xamarin.Forms.Color;
using LayoutOptions = Xamarin.Forms.LayoutOptions;
using Point = Xamarin.Forms.Point;
using Rectangle = Xamarin.Forms.Rectangle;
using StackLayout = Xamarin.Forms.StackLayout;
using StackOrientation = Xamarin.Forms.StackOrientation;
using Frame = Xamarin.Forms.Frame;

namespace System.Windows.Forms
{
    public class GroupBox : Control
    {
        private Frame frame;
        private AbsoluteLayout absoluteLayout;
        private StackLayout groupBoxComplexLayout;
        private Portation.CustomLabel label;

        /// <summary>
        /// Children are placed inside the frame, not in the outer stack, so they sit below the
        /// caption.
        /// </summary>
        public override IList<View> ViewChildren => absoluteLayout.Children;

        public override View View => groupBoxComplexLayout;

        /// <summary>
        /// Used only as the frame's border colour; it does not change the label.
        /// </summary>
        private Color defaultColor = Color.Gray;

        public GroupBox()
        {
            absoluteLayout = new AbsoluteLayout();
            label = new Portation.CustomLabel()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start
            };

            // Zero padding lets the absolute layout fill the frame to its border.
            frame = new Frame
            {
                BorderColor = defaultColor,
                Padding = 0,
                Content = absoluteLayout,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Zero spacing keeps the caption directly on top of the frame's border.
            groupBoxComplexLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            groupBoxComplexLayout.Children.Add(label);
            groupBoxComplexLayout.Children.Add(frame);

            // All four inner views are registered with the base control's InnerViews list.
            InnerViews.Add(frame);
            InnerViews.Add(groupBoxComplexLayout);
            InnerViews.Add(label);
            InnerViews.Add(absoluteLayout);
        }

        public override string Text
        {
            get => label.Text;
            set => label.Text = value;
        }

        protected override Color ForeColorInternal
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        protected override Portation.Font FontInternal
        {
            get => label.Font;
            set => label.Font = value;
        }
    }
}

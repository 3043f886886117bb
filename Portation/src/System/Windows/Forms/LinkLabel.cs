/*
 * Extends Label into a clickable link by underlining the inner label and switching its text color
 * between a link color and a visited color. LinkVisited, LinkColor and VisitedLinkColor all write
 * label.TextColor, each only for the state it describes, so the shown color follows linkVisited; a
 * click sets LinkVisited to true. Text keeps the untruncated value in fullText and, when
 * AutoEllipsis is on, shows a shortened copy ending in "...".
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class LinkLabel : Label
    {

        private System.Drawing.Color linkColor;
        /// <summary>
        /// linkColor starts at the default System.Drawing.Color value, while the visited color
        /// starts as Violet.
        /// </summary>
        private System.Drawing.Color visitedLinkColor = System.Drawing.Color.Violet;
        private LinkBehavior linkBehavior;
        private bool linkVisited;
        private bool autoEllipsis;

        /// <summary>
        /// Holds the last value assigned through Text, so toggling AutoEllipsis rebuilds the shown
        /// text from the full value rather than from an already shortened one.
        /// </summary>
        private string fullText = string.Empty;
        public LinkLabel() : base()
        {
            // The underline is set here regardless of the linkBehavior field's default; it changes
            // only when LinkBehavior is assigned.
            label.TextDecorations = TextDecorations.Underline;
        }

        public override string Text
        {
            // Returns the displayed text, which may be the shortened copy rather than fullText.
            get => label.Text;
            set
            {
                fullText = value;
                if (AutoEllipsis)
                {
                    // Character limit is width times the estimated row count, divided by font
                    // size. Example: Width 100, Height 30, FontSize 14 gives ceil(30/14) = 3 rows
                    // and 100*3/14 ≈ 21.4, truncated to 21, so a 30-character string shows its
                    // first 21 characters plus "...". Math.Max keeps the limit from going below 0.
                    var maxLength = Math.Max(0, (int)(this.Width * Math.Ceiling(Height / label.FontSize) / label.FontSize));
                    label.Text = value != null && value.Length > maxLength ? value.Substring(0, maxLength) + "..." : value;
                }
                else { label.Text = value; }
            }
        }

        public bool AutoEllipsis
        {
            get { return autoEllipsis; }
            set
            {
                if (value != autoEllipsis)
                {
                    autoEllipsis = value;
                    // Reassigning the stored full text applies or removes the truncation for the
                    // new setting.
                    this.Text = fullText;
                }
            }
        }
        public bool LinkVisited
        {
            get { return linkVisited; }
            set
            {
                if (value)
                    label.TextColor = VisitedLinkColor;
                else
                    label.TextColor = LinkColor;
                linkVisited = value;
            }
        }
        public System.Drawing.Color LinkColor
        {
            get { return linkColor; }
            set
            {
                linkColor = value;
                if (!linkVisited)
                    label.TextColor = value;
            }
        }
        public LinkBehavior LinkBehavior
        {
            get { return linkBehavior; }
            set
            {
                linkBehavior = value;
                // Only AlwaysUnderline keeps the underline; every other behavior removes it.
                if (value == LinkBehavior.AlwaysUnderline)
                    label.TextDecorations = TextDecorations.Underline;
                else
                    label.TextDecorations = TextDecorations.None;
            }
        }
        public System.Drawing.Color VisitedLinkColor
        {
            get { return visitedLinkColor; }
            set
            {
                visitedLinkColor = value;
                if (linkVisited)
                    label.TextColor = visitedLinkColor;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Set after base.OnClick, so the color switches to VisitedLinkColor once the base
            // click handling has run.
            LinkVisited = true;
        }
    }
}

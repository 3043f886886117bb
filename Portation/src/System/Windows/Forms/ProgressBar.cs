/*
 * Control exposing WinForms ProgressBar members as plain auto-properties; nothing here links
 * Value, Minimum, Maximum or Step to a displayed view or checks their ranges.
 */
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class ProgressBar: Control
    {
        public int Value { get; set; }

        public override string Text { get; set; }

        public bool TabStop { get; set; }

        public int Step { get; set; }

        public virtual bool RightToLeftLayout { get; set; }

        public int Minimum { get; set; }

        public int MarqueeAnimationSpeed { get; set; }

        public ImeMode ImeMode { get; set; }

        public bool CausesValidation { get; set; }

        public override ImageLayout BackgroundImageLayout { get; set; }

        public int Maximum { get; set; }

        public override bool AllowDrop { get; set; }

        /// <summary>
        /// These get-only overrides have no initializer, so they always return their type's default
        /// value.
        /// </summary>
        protected override ImeMode DefaultImeMode { get; }

        protected override Drawing.Size DefaultSize { get; }
        protected override bool DoubleBuffered { get; set; }
    }
}

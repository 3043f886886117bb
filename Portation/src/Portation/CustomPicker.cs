/*
 * Picker driven by a Font object; the setter writes the inner font through Button.FontProperty,
 * keeps TextDecorations locally (None for null) and then raises FontChanged.
 */
using System;
using Xamarin.Forms;

namespace Portation
{
    public class CustomPicker : Picker, ICustomView
    {
        public TextDecorations TextDecorations { get; private set; } = TextDecorations.None;
        public event EventHandler FontChanged;

		private Font fontValue = Font.Default;
		public Font Font
		{
			get => fontValue;
			set
			{
				fontValue = value;
				SetValue(Button.FontProperty, value?.GetFont());
				TextDecorations = value?.TextDecorations ?? TextDecorations.None;
				FontChanged?.Invoke(this, EventArgs.Empty);
			}
		}
    }
}

/*
 * Radio button driven by a Font object; the setter applies the inner font through
 * Label.FontProperty, keeps TextDecorations locally (None for null) and then raises FontChanged.
 */
using System;
using Xamarin.Forms;

namespace Portation
{
    public class CustomRadioButton : RadioButton, ICustomView
    {
		public event EventHandler FontChanged;

		public TextDecorations TextDecorations { get; private set; } = TextDecorations.None;
		private Font fontValue = Font.Default;
		public Font Font
		{
			get => fontValue;
			set
			{
				fontValue = value;
				SetValue(Label.FontProperty, value?.GetFont());
				TextDecorations = value?.TextDecorations ?? TextDecorations.None;
				FontChanged?.Invoke(this, EventArgs.Empty);
			}
		}
    }
}

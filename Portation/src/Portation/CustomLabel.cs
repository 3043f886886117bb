/*
 * Label whose font comes from a Font object; setting it applies the inner font and its decorations
 * to the label and then raises FontChanged.
 */
using System;
using Xamarin.Forms;

namespace Portation
{
    public class CustomLabel : Label, ICustomView
	{
		public event EventHandler FontChanged;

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

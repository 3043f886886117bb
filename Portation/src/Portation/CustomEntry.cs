/*
 * Single-line entry that takes its font and text decorations from a Font object. It exposes a
 * bindable tap command and parameter, and gets the cursor position and selection length through
 * delegates that another layer supplies.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Portation
{
	public class CustomEntry : Entry, ICustomView, ICustomInputView
	{
		public static BindableProperty TapProperty = BindableProperty.Create(nameof(Tap), typeof(ICommand), typeof(CustomEntry), default(ICommand), BindingMode.OneWay);

		public static readonly BindableProperty TapParameterProperty = BindableProperty.Create(nameof(TapParameter), typeof(object), typeof(CustomEntry), default(object), BindingMode.OneWay);
		public event EventHandler FontChanged;

		private Font fontValue = Font.Default;
		public TextDecorations TextDecorations { get; private set; } = TextDecorations.None;
		public Font Font
		{
			get => fontValue;
			// The setter applies the inner Forms font through FontProperty, stores the decorations
			// (None when the value is null), then raises FontChanged once both are current.
			set
			{
				fontValue = value;
				SetValue(Label.FontProperty, value?.GetFont());
				TextDecorations = value?.TextDecorations ?? TextDecorations.None;
				FontChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public ICommand Tap
		{
			get => (ICommand)GetValue(TapProperty);
			set => SetValue(TapProperty, value);
		}

		public object TapParameter
		{
			get => GetValue(TapParameterProperty);
			set => SetValue(TapParameterProperty, value);
		}

		/// <summary>
		/// Only this class can read these delegates; outside code installs them, and CursorPosition
		/// and SelectionLength call them.
		/// </summary>
		public Func<int> GetCursorPosition { private get; set; }
		public Func<int> GetSelectionLength { private get; set; }
		
		public int CursorPosition
		{
			get
			{
				// Returns 0 while no delegate is set, so early reads are harmless.
				if (GetCursorPosition == null)
					return 0;
				return GetCursorPosition.Invoke();
			}
		}
		
		public  int SelectionLength
		{
			get
			{
				if (GetSelectionLength == null)
					return 0;
				return GetSelectionLength.Invoke();
			}
		}

		public int? LastCursorPosition { get; set; }
		public int? LastSelectionLength { get; set; }
		public Action<int, int> SetCursorPosition { get; set; }
		public bool HasMask { get; set; }
	}
}

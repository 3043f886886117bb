/*
 * Multi-line editor whose font and text decorations come from a Font object. It exposes a bindable
 * tap command and parameter, and reads the cursor and selection through delegates that another
 * layer assigns.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Portation
{
	public class CustomEditor : Editor, ICustomView, ICustomInputView
	{
		public static BindableProperty TapProperty = BindableProperty.Create(nameof(Tap), typeof(ICommand), typeof(CustomEntry), default(ICommand), BindingMode.OneWay);
		public static readonly BindableProperty TapParameterProperty = BindableProperty.Create(nameof(TapParameter), typeof(object), typeof(CustomEntry), default(object), BindingMode.OneWay);
		public event EventHandler FontChanged;

		private Font fontValue = Font.Default;
		public TextDecorations TextDecorations { get; private set; } = TextDecorations.None;
		public Font Font
		{
			get => fontValue;
			// The setter pushes the wrapped Forms font into FontProperty and copies its
			// TextDecorations, or None for null. FontChanged is raised last, so listeners see both
			// values already updated.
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
		/// The getters are private, so outside code can only install these delegates, and only the
		/// properties below invoke them.
		/// </summary>
		public Func<int> GetCursorPosition { private get; set; }
		public Func<int> GetSelectionLength { private get; set; }
		
		public int CursorPosition
		{
			get
			{
				// Returns 0 until a delegate is assigned, so a read made before then does not
				// throw.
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

/*
 * Wraps a Xamarin.Forms input view as a WinForms-style text box. The constructor picks a
 * single-line entry or a multi-line editor, fixed for the object's life. It routes taps to OnClick
 * and native text changes to OnTextChanged, attaches a MaskedBehavior and adds the view to
 * InnerViews. Most properties read and write through to that view. Password and alignment
 * properties give defaults on the editor, and reading or setting the return key needs the entry.
 * With a mask set, Text reads the behavior's unmasked text.
 */
using Portation.Behaviors;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;
using Keyboard = Xamarin.Forms.Keyboard;

namespace System.Windows.Forms
{
	public class TextBox : TextBoxBase
	{
		private readonly InputView inputView;
		private readonly bool multiline;

		public override View View => inputView;

		/// <summary>
		/// Created with the field, so it exists before the constructor attaches it. Text and Mask
		/// both go through this one instance.
		/// </summary>
		private MaskedBehavior maskedBehavior = new MaskedBehavior();
		private Portation.Font fontInternal = Portation.Font.Default;

		public TextBox(bool multiline)
		{
			this.multiline = multiline;

			// A tap on the native view runs OnClick with empty args.
			Command tapCommand = new Command(() => OnClick(EventArgs.Empty));

			if (!multiline)
			{
				inputView = new Portation.CustomEntry { Tap = tapCommand };
			}
			else
			{
				inputView = new Portation.CustomEditor { Tap = tapCommand };
			}

			inputView.Behaviors.Add(maskedBehavior);

			// The Xamarin.Forms TextChangedEventArgs derive from EventArgs, so they go to
			// OnTextChanged unchanged.
			inputView.TextChanged += InputViewTextChanged;

			InnerViews.Add(inputView);
		}

		private void InputViewTextChanged(object sender, TextChangedEventArgs e)
		{
			OnTextChanged(e);
		}

		public override string Text
		{
			get
			{
				// Any non-null Mask, even an empty one, selects the behavior's UnMaskedText. A
				// null result from either source becomes an empty string, so this getter never
				// returns null.
				string text = Mask != null ? maskedBehavior.UnMaskedText : inputView.Text;

				if (text == null)
				{
					text = string.Empty;
				}
				return text;
			}
			// Writing the view's Text raises its TextChanged, which reaches OnTextChanged through
			// the handler above.
			set => inputView.Text = value;
		}

		protected override Portation.Font FontInternal
		{
			get => fontInternal;
			set
			{
				fontInternal = value;
				// The cast uses the same flag that chose the view type in the constructor, so it
				// matches the actual view.
				if (!multiline)
                {
                    (inputView as Portation.CustomEntry).Font = value;
				}
                else
                {
                    (inputView as Portation.CustomEditor).Font = value;
                }
			}
		}
		protected override Color ForeColorInternal
		{
			get => inputView.TextColor;
			set
			{
				// Multiline is the override below, which returns the constructor flag.
				if (Multiline)
					inputView.TextColor = value;
				else
				{
					inputView.TextColor = value;
					// The placeholder follows the text colour at 30% of its alpha, so opaque black
					// text gives a placeholder with alpha 0.3. Color.Default stays Default.
					inputView.PlaceholderColor = inputView.TextColor == Color.Default ? Color.Default : inputView.TextColor.MultiplyAlpha(0.3);
				}
			}
		}

		public bool UseSystemPasswordChar { get; set; }

		public HorizontalAlignment TextAlign
		{
			// The editor has no text alignment here. A multi-line box reads Left and ignores sets.
			get => !multiline ? (HorizontalAlignment)ConvertTextAlignment((inputView as Xamarin.Forms.Entry).HorizontalTextAlignment) : HorizontalAlignment.Left;
			set
			{
				if (!multiline)
                {
                    (inputView as Xamarin.Forms.Entry).HorizontalTextAlignment = (TextAlignment)ConvertTextAlignment(value);
				}
			}
		}

		/// <summary>
		/// Converts in both directions, chosen by the argument's runtime type. For example,
		/// HorizontalAlignment.Right gives TextAlignment.End, and End gives Right. Unmatched values
		/// fall back to Start in one direction and Left in the other. The result is boxed, so
		/// callers cast it.
		/// </summary>
		private object ConvertTextAlignment(object alignment)
		{
			switch (alignment)
			{
				case HorizontalAlignment horizontal:
					switch (horizontal)
					{
						case HorizontalAlignment.Left:
							return TextAlignment.Start;
						case HorizontalAlignment.Center:
							return TextAlignment.Center;
						case HorizontalAlignment.Right:
							return TextAlignment.End;
					};
					return TextAlignment.Start;
				case TextAlignment textAlignment:
					switch (textAlignment)
					{
						case TextAlignment.Start:
							return HorizontalAlignment.Left;
						case TextAlignment.Center:
							return HorizontalAlignment.Center;
						case TextAlignment.End:
							return HorizontalAlignment.Right;
					}
					break;
			}

			return HorizontalAlignment.Left;
		}

		private Keyboard GetKeyboard(string name)
		{
			// Names are matched case-sensitively. Any other name, including null, gives
			// Keyboard.Default.
			return name switch
			{
				"Plain" => Xamarin.Forms.Keyboard.Plain,
				"Chat" => Xamarin.Forms.Keyboard.Chat,
				"Email" => Xamarin.Forms.Keyboard.Email,
				"Numeric" => Xamarin.Forms.Keyboard.Numeric,
				"Telephone" => Xamarin.Forms.Keyboard.Telephone,
				"Text" => Xamarin.Forms.Keyboard.Text,
				"Url" => Xamarin.Forms.Keyboard.Url,
				_ => Xamarin.Forms.Keyboard.Default
			};
		}

		public override bool ReadOnly
		{
			get => inputView.IsReadOnly;
			set => inputView.IsReadOnly = value;
		}

		public override int MaxLength
		{
			get => inputView.MaxLength;
			set => inputView.MaxLength = value;
		}

		/// <summary>
		/// Counts the view's raw text, not the unmasked Text, and gives 0 when the view text is
		/// null.
		/// </summary>
		public override int TextLength => inputView.Text?.Length ?? 0;

		public bool IsPassword
		{
			// A multi-line box always reads false and ignores sets.
			get => !multiline && (inputView as Xamarin.Forms.Entry).IsPassword;
			set
			{
				if (!multiline)
				{
					(inputView as Xamarin.Forms.Entry).IsPassword = value;
				}
			}
		}

		public override int SelectionStart
		{
			// Reads the position reported by the custom view. A set invokes SetCursorPosition with
			// 0 as its second argument, and only if that callback is assigned; otherwise the value
			// is dropped.
			get => (inputView as Portation.ICustomInputView).CursorPosition;
			set
			{
				if ((inputView as Portation.ICustomInputView).SetCursorPosition != null)
					(inputView as Portation.ICustomInputView).SetCursorPosition.Invoke(value, 0);
			}
		}
		public override bool Multiline => multiline;

		public override void AppendText(string text)
		{
			// Runs the base first, then appends to the view. If the view text is null, the result
			// is just the new text, since string concatenation treats null as empty.
			base.AppendText(text);
			inputView.Text += text;
		}

		public virtual string PlaceholderText
		{
			get => inputView.Placeholder;
			set => inputView.Placeholder = value;
		}

		public virtual Color PlaceholderColor
		{
			get => inputView.PlaceholderColor;
			set => inputView.PlaceholderColor = value;
		}

		public override string Mask
		{
			get => maskedBehavior.Mask;
			set
			{
				// HasMask is true only for a mask with non-whitespace characters. A blank mask is
				// stored but flagged as none, while the Text getter above still treats it as set.
				maskedBehavior.Mask = value;
				(inputView as Portation.ICustomInputView).HasMask = !string.IsNullOrWhiteSpace(value);
			}
		}

		public string Keyboard
		{
			// Returns the runtime type name of the current keyboard object, not the name last
			// given to the setter.
			get => inputView.Keyboard.GetType().Name;
			set => inputView.Keyboard = GetKeyboard(value);
		}

		public string ReturnType
		{
			get => Enum.GetName(typeof(Xamarin.Forms.ReturnType), (inputView as Portation.CustomEntry).ReturnType);
			// Enum.Parse is case-sensitive and throws on an unknown or null name. ReturnType and
			// ReturnCommand cast to the entry type, so they need a single-line box; for an editor
			// the cast gives null.
			set => (inputView as Portation.CustomEntry).ReturnType = (Xamarin.Forms.ReturnType)Enum.Parse(typeof(Xamarin.Forms.ReturnType), value);
		}

		public Action ReturnCommand
		{
			// Write-only. The action is wrapped in a Command that calls it when run, and a null
			// action gives a Command that does nothing.
			set => (inputView as Portation.CustomEntry).ReturnCommand = new Xamarin.Forms.Command(() => value?.Invoke());
		}

		#region deprecated

		/// <summary>
		/// Сохранено для обратной совместимости со старыми бинарниками.
		/// </summary>
		[Obsolete("Сохранено для обратной совместимости со старыми бинарниками.")]
		public ScrollBars ScrollBars { get; set; }

		#endregion deprecated
	}
}

/*
 * Wraps a Xamarin.Forms Slider as a WinForms-style control. View exposes the native slider. The
 * range, value and colour properties read and write straight through to it. Its ValueChanged is
 * raised again as this class's ValueChanged.
 */
using System.Drawing;

namespace System.Windows.Forms
{
	public class Slider : Control
	{
		private readonly Xamarin.Forms.Slider slider;

		public override Xamarin.Forms.View View => slider;
		public event EventHandler ValueChanged;

		public Slider()
		{
			slider = new Xamarin.Forms.Slider();
			// Subscribed once at construction, so each native value change reaches handlers of
			// this wrapper.
			slider.ValueChanged += SliderValueChanged;
		}

		private void SliderValueChanged(object sender, Xamarin.Forms.ValueChangedEventArgs e)
		{
			// The native sender and the Xamarin.Forms ValueChangedEventArgs pass through
			// unchanged. Handlers therefore get the inner slider, not this wrapper, as sender.
			ValueChanged?.Invoke(sender, e);
		}

		public double Minimum
		{
			get => slider.Minimum;
			set => slider.Minimum = value;
		}

		public double Maximum
		{
			get => slider.Maximum;
			set => slider.Maximum = value;
		}

		public double Value
		{
			get => slider.Value;
			set => slider.Value = value;
		}

		public Xamarin.Forms.Color MinimumTrackColor
		{
			get => slider.MinimumTrackColor;
			set => slider.MinimumTrackColor = value;
		}

		public Xamarin.Forms.Color MaximumTrackColor
		{
			get => slider.MaximumTrackColor;
			set => slider.MaximumTrackColor = value;
		}

		public Xamarin.Forms.Color ThumbColor
		{
			get => slider.ThumbColor;
			set => slider.ThumbColor = value;
		}
	}
}

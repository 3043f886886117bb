/*
 * Wraps a Xamarin.Forms ActivityIndicator that is already running when constructed. BackColor maps
 * onto the indicator's Color.
 */
namespace System.Windows.Forms
{
	public class Spinner : Control
	{
		private readonly Xamarin.Forms.ActivityIndicator activityIndicator;

		public override Xamarin.Forms.View View => activityIndicator;

		public Spinner()
		{
			activityIndicator = new Xamarin.Forms.ActivityIndicator() { IsRunning = true };
		}

		public override Xamarin.Forms.Color BackColor
		{
			get => activityIndicator.Color;
			set => activityIndicator.Color = value;
		}
	}
}

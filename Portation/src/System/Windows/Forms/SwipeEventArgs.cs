/*
 * Event data for a swipe. It turns a Xamarin.Forms SwipeDirection into a local enum of flag values
 * by numeric cast.
 */
namespace System.Windows.Forms
{
	public class SwipeEventArgs : EventArgs
	{
		public enum SwipeDirection
		{
			Right = 1,
			Left = 2,
			Up = 4,
			Down = 8
		}

		public SwipeEventArgs(Xamarin.Forms.SwipeDirection direction)
		{
			Direction = (SwipeDirection)direction;
		}

		#region properties

		public SwipeDirection Direction { get; set; }

		#endregion properties
	}
}

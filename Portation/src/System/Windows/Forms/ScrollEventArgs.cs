/*
 * Event data for one scroll: a ScrollEventType, old and new positions and a ScrollOrientation,
 * read through properties. Of these, only NewValue can be set after construction.
 */
using Xamarin.Forms;

namespace System.Windows.Forms
{
	public class ScrollEventArgs : EventArgs
	{
	    public ScrollEventArgs(ScrollEventType type, int newValue)
	    {

	    }

		public ScrollEventArgs(ScrollEventType type, int newValue, ScrollOrientation scroll)
	    {

	    }

		public ScrollEventArgs(ScrollEventType type, int oldValue, int newValue)
	    {

	    }

		public ScrollEventArgs(ScrollEventType type, int oldValue, int newValue, ScrollOrientation scroll)
	    {

	    }

		public ScrollEventType Type { get; }
		/// <summary>
		/// NewValue is the only property here with a setter, so code holding the args can change
		/// it.
		/// </summary>
		public int NewValue { get; set; }
		public int OldValue { get; }
		public ScrollOrientation ScrollOrientation { get; }
	}
}

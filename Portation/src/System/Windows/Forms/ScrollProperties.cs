/*
 * Scroll-bar settings for a ScrollableControl. The abstract base keeps plain range, step, value
 * and visibility numbers and a reference to the owning control. Each axis subclass stores its own
 * Enabled flag and copies it onto the matching flag of that control.
 */
namespace System.Windows.Forms
{
	public abstract class ScrollProperties
	{
		/// <summary>
		/// The container is kept for the life of the object and is the control the subclasses'
		/// Enabled setters write to.
		/// </summary>
		protected ScrollProperties(ScrollableControl container)
		{
			ParentControl = container;
		}

		public abstract bool Enabled { get; set; }
		public int LargeChange { get; set; }
		public int Maximum { get; set; }
		public int Minimum { get; set; }
		public int SmallChange { get; set; }
		public int Value { get; set; }
		public bool Visible { get; set; }

		protected ScrollableControl ParentControl { get; }
	}

	public class VScrollProperties : ScrollProperties
	{
		private bool enabled;

		public VScrollProperties(ScrollableControl container) : base(container)
		{

		}

		public override bool Enabled
		{
			get => enabled;
			set
			{
				enabled = value;
				// The owning control's VerticalScrollEnabled follows this value on every set. A
				// null container given to the constructor makes this line throw
				// NullReferenceException.
				ParentControl.VerticalScrollEnabled = enabled;
			}
		}
	}

	public class HScrollProperties : ScrollProperties
	{
		private bool enabled;

		public HScrollProperties(ScrollableControl container) : base(container)
		{

		}

		public override bool Enabled
		{
			get => enabled;
			set
			{
				enabled = value;
				// Same as the vertical case, but it writes the control's HorisontalScrollEnabled.
				ParentControl.HorisontalScrollEnabled = enabled;
			}
		}
	}
}

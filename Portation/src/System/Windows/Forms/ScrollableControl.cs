/*
 * A control base that owns one vertical and one horizontal set of scroll properties. Each is built
 * in the constructor with this control as owner, so switching Enabled on either writes
 * VerticalScrollEnabled or HorisontalScrollEnabled here. The remaining scroll members are stored
 * values or methods that return fixed results. Nested types cover dock padding and a
 * TypeConverter.
 */
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
	public class ScrollableControl : Control, IDisposable
	{
		public ScrollableControl()
		{
			// Both objects get this instance before they are assigned, so their Enabled setters
			// can reach the flags below. VerticalScroll and HorizontalScroll have no setter, so
			// these objects last as long as the control.
			VerticalScroll = new VScrollProperties(this);
			HorizontalScroll = new HScrollProperties(this);
		}

		public override Xamarin.Forms.Rectangle DisplayRectangle { get; }
		public Size AutoScrollMinSize { get; set; }
		public Point AutoScrollPosition { get; set; }
		public Size AutoScrollMargin { get; set; }
		public virtual bool AutoScroll { get; set; }
		public VScrollProperties VerticalScroll { get; }
		/// <summary>
		/// Set both directly and through VerticalScroll.Enabled. Because it is virtual, an override
		/// can react whenever either path switches the bar.
		/// </summary>
		public virtual bool VerticalScrollEnabled { get; set; }
		public virtual bool HorisontalScrollEnabled { get; set; }
		protected bool VScroll { get; set; }
		protected bool HScroll { get; set; }
		public DockPaddingEdges DockPadding { get; }
		public HScrollProperties HorizontalScroll { get; }

		public event ScrollEventHandler Scroll;

		public void ScrollControlIntoView(Control activeControl)
		{

		}

		public void SetAutoScrollMargin(int x, int y)
		{

		}

		protected virtual void AdjustFormScrollbars(bool displayScrollbars)
		{

		}

		/// <summary>
		/// Returns false for every bit, whatever was passed to SetScrollState.
		/// </summary>
		protected bool GetScrollState(int bit)
		{
			return false;
		}

		protected virtual void OnScroll(ScrollEventArgs se)
		{

		}

		protected virtual Point ScrollToControl(Control activeControl)
		{
			// Returns the origin for any control, including null.
			return new Point(0, 0);
		}

		protected void SetDisplayRectLocation(int x, int y)
		{

		}

		protected void SetScrollState(int bit, bool value)
		{

		}

		public class DockPaddingEdges
		{
			public int All { get; set; }
			public int Bottom { get; set; }
			public int Left { get; set; }
			public int Right { get; set; }
			public int Top { get; set; }

			/// <summary>
			/// Returns false for any argument, even this same instance.
			/// </summary>
			public override bool Equals(object other)
			{
				return false;
			}
		}

		public class DockPaddingEdgesConverter : TypeConverter
		{
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				return null;
			}

			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return false;
			}
		}

		/// <summary>
		/// Bit flags for GetScrollState and SetScrollState. Each is a distinct power of two, so
		/// they combine with |: AutoScrolling | VScrollVisible is 0x0005.
		/// </summary>
		protected const int ScrollStateAutoScrolling = 0x0001;
		protected const int ScrollStateHScrollVisible = 0x0002;
		protected const int ScrollStateVScrollVisible = 0x0004;
		protected const int ScrollStateUserHasScrolled = 0x0008;
		protected const int ScrollStateFullDrag = 0x0010;
	}
}

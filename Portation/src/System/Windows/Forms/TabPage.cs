/*
 * A tab page built on Panel. It adds tab state such as tool tip text, image index and key, and
 * visual-style back colour, plus a control collection type bound to a page. Both constructors
 * leave every property at its default.
 */
using System.Drawing;

namespace System.Windows.Forms
{
	public class TabPage : Panel
	{
		public TabPage()
		{

		}

		public TabPage(string text)
		{

		}

		/// <summary>
		/// A control collection whose owner is a tab page.
		/// </summary>
		public class TabPageControlCollection : Control.ControlCollection
		{
			public TabPageControlCollection(TabPage owner) : base(owner)
			{

			}

			/// <summary>
			/// Does not call the base Add and stores nothing, so controls added through this
			/// collection are not kept by it.
			/// </summary>
			public override void Add(Control value)
			{

			}
		}

		/// <summary>
		/// Each property here is a plain stored value. Setting it raises none of the Changed events
		/// declared below.
		/// </summary>
		public bool Visible { get; set; }
		public string ToolTipText { get; set; }
		public override string Text { get; set; }
		public bool TabStop { get; set; }
		public int TabIndex { get; set; }
		public Size PreferredSize { get; }
		public override Size MinimumSize { get; set; }
		public override Size MaximumSize { get; set; }
		public Point Location { get; set; }
		public bool Enabled { get; set; }
		public bool UseVisualStyleBackColor { get; set; }
		public int ImageIndex { get; set; }
		public override Xamarin.Forms.Color BackColor { get; set; }
		public override bool AutoSize { get; set; }
		public string ImageKey { get; set; }

		public event EventHandler VisibleChanged;
		public event EventHandler TextChanged;
		public event EventHandler TabStopChanged;
		public event EventHandler TabIndexChanged;
		public event EventHandler LocationChanged;
		public event EventHandler EnabledChanged;
		public event EventHandler DockChanged;
		public event EventHandler AutoSizeChanged;
	}
}

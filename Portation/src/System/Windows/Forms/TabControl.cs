/*
 * A tab control modelled on the WinForms API. The control builds one TabPageCollection bound to
 * itself. It declares selection, drawing and layout properties and events as plain stored members.
 * Its selection and collection methods take their arguments without acting on them. The
 * collection's indexers give null and its enumerator yields nothing, so iterating TabPages sees no
 * pages.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// Cancelable data for tab selection changes. The constructor does not call base(cancel), so
    /// Cancel starts false from CancelEventArgs' parameterless constructor whatever cancel is
    /// passed.
    /// </summary>
    public class TabControlCancelEventArgs : CancelEventArgs
    {
        public TabControlCancelEventArgs(TabPage tabPage, int tabPageIndex, bool cancel, TabControlAction action)
        {

        }

        public TabPage TabPage { get; }
        public int TabPageIndex { get; }
        public TabControlAction Action { get; }
    }

    public class TabControl : Control
    {
        public TabControl()
        {
            // Created once with this control as owner. TabPages has no setter, so callers always
            // see this same collection object.
            TabPages = new TabPageCollection(this);
        }

        /// <summary>
        /// Implements only non-generic IEnumerable, so foreach over it yields object items that
        /// must be cast to TabPage.
        /// </summary>
        public class TabPageCollection : IEnumerable
        {
            public TabPageCollection(TabControl owner)
            {

            }

            /// <summary>
            /// Gives null for any key, the same result a caller would get for a missing page.
            /// </summary>
            public virtual TabPage this[string key] => null;

            public virtual TabPage this[int index]
            {
                get => null;
                set
                {

                }
            }

            /// <summary>
            /// Nothing assigns Count or IsReadOnly, so they stay 0 and false.
            /// </summary>
            public int Count { get; }
            public bool IsReadOnly { get; }

            /// <summary>
            /// None of the Add overloads or AddRange keep anything. A page added here is not seen
            /// by the indexers, Count or enumeration.
            /// </summary>
            public void Add(string key, string text, string imageKey)
            {

            }

            public void Add(TabPage value)
            {

            }

            public void Add(string key, string text)
            {

            }

            public void Add(string text)
            {

            }

            public void Add(string key, string text, int imageIndex)
            {

            }

            public void AddRange(TabPage[] pages)
            {

            }

            public virtual void Clear()
            {

            }

            /// <summary>
            /// The collection keeps nothing, so it enumerates as empty.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
				// Array.Empty returns a shared zero-length array, so no new array is allocated per
				// call.
				return Array.Empty<TabPage>().GetEnumerator();
            }
        }

        public override ImageLayout BackgroundImageLayout { get; set; }
        public override Xamarin.Forms.Rectangle DisplayRectangle { get; }
        public bool HotTrack { get; set; }
        public ImageList ImageList { get; set; }
        public Size ItemSize { get; set; }
        public bool Multiline { get; set; }
        public Point Padding { get; set; }
        public virtual bool RightToLeftLayout { get; set; }
        public int RowCount { get; }
        /// <summary>
        /// SelectedIndex and SelectedTab are separate stored values. Setting one does not change
        /// the other or raise SelectedIndexChanged.
        /// </summary>
        public int SelectedIndex { get; set; }
        public TabPage SelectedTab { get; set; }
        public TabSizeMode SizeMode { get; set; }
        public bool ShowToolTips { get; set; }
        public int TabCount { get; }
        public TabPageCollection TabPages { get; }
        public override string Text { get; set; }
        public override Xamarin.Forms.Color BackColor { get; set; }
        public TabAlignment Alignment { get; set; }
        public TabAppearance Appearance { get; set; }
        /// <summary>
        /// Size.Empty has zero width and zero height.
        /// </summary>
        protected override Size DefaultSize => Size.Empty;
        protected override bool DoubleBuffered { get; set; }

        public event DrawItemEventHandler DrawItem;
        public event EventHandler RightToLeftLayoutChanged;
        public event EventHandler SelectedIndexChanged;
        public event TabControlCancelEventHandler Selecting;
        public event TabControlCancelEventHandler Deselecting;
        public event EventHandler ForeColorChanged;
        public event EventHandler BackgroundImageChanged;
        public event EventHandler BackgroundImageLayoutChanged;
        public event PaintEventHandler Paint;
        public event EventHandler TextChanged;
        public event EventHandler BackColorChanged;

        /// <summary>
        /// The DeselectTab and SelectTab overloads, by name, page or index, leave SelectedIndex and
        /// SelectedTab unchanged. They raise neither Selecting nor Deselecting.
        /// </summary>
        public void DeselectTab(string tabPageName)
        {

        }

        public void DeselectTab(TabPage tabPage)
        {

        }

        public void DeselectTab(int index)
        {

        }

        /// <summary>
        /// Returns null for every index, including out-of-range ones, so callers must check the
        /// result.
        /// </summary>
        public Control GetControl(int index)
        {

            return null;
        }

        public void SelectTab(string tabPageName)
        {

        }

        public void SelectTab(TabPage tabPage)
        {

        }

        public void SelectTab(int index)
        {

        }

        /// <summary>
        /// Both GetItems overloads return null rather than an empty array, so a caller must check
        /// for null before looping.
        /// </summary>
        protected virtual object[] GetItems(Type baseType)
        {
			return null;
        }

        protected virtual object[] GetItems()
        {
			return null;
        }

        protected string GetToolTipText(object item)
        {
			return null;
        }

        /// <summary>
        /// None of these On methods raise their matching events, so an override that calls base
        /// raises nothing.
        /// </summary>
        protected virtual void OnDeselecting(TabControlCancelEventArgs e)
        {

        }

        protected virtual void OnDrawItem(DrawItemEventArgs e)
        {

        }

        protected virtual void OnRightToLeftLayoutChanged(EventArgs e)
        {

        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {

        }

        protected virtual void OnSelecting(TabControlCancelEventArgs e)
        {

        }

        protected void RemoveAll()
        {

        }

        protected void UpdateTabSelection(bool updateFocus)
        {

        }
    }
}

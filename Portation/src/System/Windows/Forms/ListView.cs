/*
 * Exposes the member set of a Windows Forms ListView without any drawing or item storage. Simple
 * settings such as GridLines, Sorting or VirtualMode are auto-properties that only store the
 * value; nothing in this class reads them. The nested collections accept an owner in their
 * constructors but keep no reference to it, and their members return fixed values: indexers and
 * Add methods give null, Contains gives false, IndexOf gives 0 and GetEnumerator gives null. The
 * collection-valued properties have no setter or initializer, so they read null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Xamarin.Forms;
namespace System.Windows.Forms
{
    public class ListView : Control
    {
        /// <summary>
        /// The constructor does nothing, so every property starts at its type's default and the
        /// collection properties stay null.
        /// </summary>
        public ListView()
        {
            
        }

        public bool HoverSelection { get; set; }
        public bool HotTracking { get; set; }
        public bool HideSelection { get; set; }
        public bool GridLines { get; set; }
        public bool FullRowSelect { get; set; }

        public ListViewItem FocusedItem { get; set; }

        /// <summary>
        /// Get-only with no initializer and never assigned here, so it reads null.
        /// </summary>
        public CheckedIndexCollection CheckedIndices { get;  }
        /// <summary>
        /// The constructor takes the owning ListView but does not keep it.
        /// </summary>
        public class CheckedIndexCollection
        {
            public CheckedIndexCollection(ListView owner)
            {
            }
            /// <summary>
            /// Returns 0 for any index, and Count reads 0 because nothing assigns it.
            /// </summary>
            public int this[int index] => 0;

            public int Count { get;  }

            public bool IsReadOnly { get;  }

            public bool Contains(int checkedIndex)
            {
                return false;
            }
            /// <summary>
            /// Returns null instead of an enumerator.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return null;
            }
            public int IndexOf(int checkedIndex)
            {
                return 0;
            }
        }
        public bool CheckBoxes { get; set; }
        public bool BackgroundImageTiled { get; set; }
        public override ImageLayout BackgroundImageLayout { get; set; }
        /// <summary>
        /// Overridden as an auto-property, so the value is stored on this object and the base
        /// Control implementation is not called.
        /// </summary>
        public override Xamarin.Forms.Color BackColor { get; set; }
        public bool AutoArrange { get; set; }
        public bool AllowColumnReorder { get; set; }
        /// <summary>
        /// Follows the same pattern as the other collection properties: no initializer, so it reads
        /// null.
        /// </summary>
        public ListViewItemCollection Items { get;  }

        public bool LabelEdit { get; set; }
        public bool LabelWrap { get; set; }
        public ImageList LargeImageList { get; set; }
        public bool VirtualMode { get; set; }
        public int VirtualListSize { get; set; }
        public bool UseCompatibleStateImageBehavior { get; set; }
        public ListViewItem TopItem { get; set; }
        public Xamarin.Forms.Size TileSize { get; set; }
        public override string Text { get; set; }
        public ImageList StateImageList { get; set; }
        public SortOrder Sorting { get; set; }
        public ImageList SmallImageList { get; set; }
        public bool ShowGroups { get; set; }

        /// <summary>
        /// SelectedItems and SelectedIndices are both get-only and unassigned, so both read null.
        /// </summary>
        public SelectedListViewItemCollection SelectedItems { get;  }
        public SelectedIndexCollection SelectedIndices { get;  }
        public class SelectedIndexCollection
        {

            public SelectedIndexCollection(ListView owner)
            {

            }

            public int this[int index] => 0;

            public int Count { get;  }
            public bool IsReadOnly { get;  }
            /// <summary>
            /// Returns 0 and records nothing; Clear, CopyTo and Remove below also have empty
            /// bodies.
            /// </summary>
            public int Add(int itemIndex)
            {
                return 0;
            }

            public void Clear()
            {
            }
            public bool Contains(int selectedIndex)
            {
                return false;
            }
            public void CopyTo(Array dest, int index)
            {
            }
            public IEnumerator GetEnumerator()
            {
                return null;
            }
            public int IndexOf(int selectedIndex)
            {
                return 0;
            }
            public void Remove(int itemIndex)
            {
            }
        }

        /// <summary>
        /// Both indexers return null for any index or key, ContainsKey returns false and IndexOfKey
        /// returns 0.
        /// </summary>
        public class SelectedListViewItemCollection
        {
            public SelectedListViewItemCollection(ListView owner)
            {
            }
            public ListViewItem this[int index] => null;
            public virtual ListViewItem this[string key] => null;
            public int Count { get; }
            public bool IsReadOnly { get; }

            public void Clear()
            {
            }
            public bool Contains(ListViewItem item)
            {
                return false;
            }

            public virtual bool ContainsKey(string key)
            {
                return false;
            }

            public void CopyTo(Array dest, int index)
            {
            }

            public IEnumerator GetEnumerator()
            {
                return null;
            }

            public int IndexOf(ListViewItem item)
            {
                return 0;
            }

            public virtual int IndexOfKey(string key)
            {
                return 0;
            }
        }

        public bool Scrollable { get; set; }
        public virtual bool RightToLeftLayout { get; set; }
        public bool OwnerDraw { get; set; }
        public bool MultiSelect { get; set; }
        public IComparer ListViewItemSorter { get; set; }
        public bool ShowItemToolTips { get; set; }
        public CheckedListViewItemCollection CheckedItems { get;  }
        /// <summary>
        /// Both indexers return null, and Count and IsReadOnly keep their defaults of 0 and false.
        /// </summary>
        public class CheckedListViewItemCollection
        {
            public CheckedListViewItemCollection(ListView owner)
            {
            }
            public ListViewItem this[int index] => null;
            public virtual ListViewItem this[string key] => null;
            public int Count { get;  }
            public bool IsReadOnly { get;  }
        }
        /// <summary>
        /// Overridden as an auto-property, so the base Control implementation is bypassed.
        /// </summary>
        protected override bool DoubleBuffered { get; set; }
        /// <summary>
        /// Has no setter or initializer, so it is the default System.Drawing.Size with zero width
        /// and height.
        /// </summary>
        protected override System.Drawing.Size DefaultSize { get;  }

        /// <summary>
        /// The only nested collection here that implements IEnumerable; its GetEnumerator returns
        /// null like the others.
        /// </summary>
        public class ListViewItemCollection : IEnumerable
        {
            public ListViewItemCollection(ListView owner)
            {
            }
            /// <summary>
            /// The setter discards the value, and the getter returns null regardless of index.
            /// </summary>
            public virtual ListViewItem this[int index]
            {
                get => null;
                set { }
            }
            public virtual ListViewItem this[string key] => null;
            public bool IsReadOnly { get;  }
            public int Count { get;  }
            /// <summary>
            /// Every Add overload returns null without storing anything, so Count stays 0.
            /// </summary>
            public virtual ListViewItem Add(ListViewItem value)
            {
                return null;
            }
            public virtual ListViewItem Add(string text, string imageKey)
            {
                return null;
            }
            public virtual ListViewItem Add(string key, string text, string imageKey)
            {
                return null;
            }
            public virtual ListViewItem Add(string key, string text, int imageIndex)
            {
                return null;
            }
            public virtual ListViewItem Add(string text)
            {
                return null;
            }
            public virtual ListViewItem Add(string text, int imageIndex)
            {
                return null;
            }
            /// <summary>
            /// AddRange, Clear, CopyTo, Remove, RemoveAt and RemoveByKey have empty bodies and
            /// change nothing.
            /// </summary>
            public void AddRange(ListViewItem[] items)
            {
            }
            public void AddRange(ListViewItemCollection items)
            {
            }
            public virtual void Clear()
            {
            }
            public bool Contains(ListViewItem item)
            {
                return false;
            }
            public virtual bool ContainsKey(string key)
            {
                return false;
            }
            public void CopyTo(Array dest, int index)
            {
            }
            /// <summary>
            /// Returns null rather than an empty array for every key.
            /// </summary>
            public ListViewItem[] Find(string key, bool searchAllSubItems)
            {
                return null;
            }
            public IEnumerator GetEnumerator()
            {
                return null;
            }
            public int IndexOf(ListViewItem item)
            {
                return 0;
            }
            public virtual int IndexOfKey(string key)
            {
                return 0;
            }
            /// <summary>
            /// Each Insert overload returns null, whatever the index.
            /// </summary>
            public ListViewItem Insert(int index, string text, int imageIndex)
            {
                return null;
            }
            public ListViewItem Insert(int index, string text, string imageKey)
            {
                return null;
            }
            public virtual ListViewItem Insert(int index, string key, string text, string imageKey)
            {
                return null;
            }
            public virtual ListViewItem Insert(int index, string key, string text, int imageIndex)
            {
                return null;
            }
            public ListViewItem Insert(int index, ListViewItem item)
            {
                return null;
            }
            public ListViewItem Insert(int index, string text)
            {
                return null;
            }
            public virtual void Remove(ListViewItem item)
            {
            }
            public virtual void RemoveAt(int index)
            {
            }
            public virtual void RemoveByKey(string key)
            {
            }
        }
    }
}

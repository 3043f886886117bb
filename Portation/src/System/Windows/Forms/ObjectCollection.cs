using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Portation;

namespace System.Windows.Forms
{
    /// <summary>
    /// Items of a ComboBox or a ListBox. The objects are kept as given and the view shows their
    /// text: a picker gets the strings in its Items, a list view gets one ListItem per object as
    /// its ItemsSource, at the same index.
    /// </summary>
    public class ObjectCollection : IEnumerable
    {
        private readonly List<object> items = new List<object>();
        private readonly ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();
        private readonly CustomPicker picker;
        private bool sorted;

        /// <summary>
        /// A collection bound to no view.
        /// </summary>
        protected ObjectCollection()
        {
        }

        public ObjectCollection(CustomPicker owner)
        {
            picker = owner;
        }

        public ObjectCollection(Xamarin.Forms.ListView owner)
        {
            owner.ItemsSource = listItems;
        }

        public IList ItemsSource => listItems;

        public int Count => items.Count;

        public object this[int index] => items[index];

        /// <summary>
        /// Sorted by text; while true, added items go to their sorted place.
        /// </summary>
        public bool Sorted
        {
            get => sorted;
            set
            {
                sorted = value;
                if (value)
                {
                    var sortedItems = items.OrderBy(item => Convert.ToString(item), StringComparer.CurrentCulture).ToList();
                    Clear();
                    foreach (var item in sortedItems)
                        Insert(items.Count, item);
                }
            }
        }

        public int Add(object item)
        {
            return AddInternal(item);
        }

        public int IndexOf(object item)
        {
            return items.IndexOf(item);
        }

        public void Clear()
        {
            items.Clear();
            listItems.Clear();
            picker?.Items.Clear();
        }

        protected int AddInternal(object item)
        {
            int index = items.Count;
            if (sorted)
            {
                var text = Convert.ToString(item);
                while (index > 0 && StringComparer.CurrentCulture.Compare(Convert.ToString(items[index - 1]), text) > 0)
                    index--;
            }
            Insert(index, item);
            return index;
        }

        private void Insert(int index, object item)
        {
            var text = Convert.ToString(item);
            items.Insert(index, item);
            listItems.Insert(index, new ListItem(text));
            picker?.Items.Insert(index, text);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}

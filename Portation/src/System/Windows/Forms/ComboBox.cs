/*
 * Adapts a Xamarin.Forms picker to a desktop-style combo box: the picker is the rendered view, and
 * font, color, text and data source map onto it. A user's pick arrives through the picker's
 * SelectedIndexChanged, which updates SelectedItem and SelectedIndex and then raises ValueChanged.
 * Setting SelectedItem from code moves the picker by matching text while a flag makes that handler
 * skip its work.
 */
namespace System.Windows.Forms
{
    using System.Collections;
    using System.Drawing;

    using Portation;

    public class ComboBox : ListControl
    {
        private ObjectCollection _itemsCollection;

        private CustomPicker picker = new CustomPicker();

        public override Xamarin.Forms.View View => picker;

        public ComboBox()
        {
            _itemsCollection = new ObjectCollection(picker);

            picker.SelectedIndexChanged += OnSelectedIndexChanged;

            InnerViews.Add(picker);
        }

        public ObjectCollection Items
        {
            get { return _itemsCollection; }
        }

        protected override Portation.Font FontInternal {
            get => picker.Font;
            set => picker.Font = value;
        }

        protected override Xamarin.Forms.Color ForeColorInternal {
            get => picker.TextColor;
            // Both item text and title take the color, so the title shown through Text matches the
            // items.
            set
            {
                picker.TextColor = value;
                picker.TitleColor = value;
            }
        }

        [Obsolete("Сохранено для обратной совместимости")]
        public ComboBoxStyle DropDownStyle { get;  set; }

        public int ItemHeight { get; set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public AutoCompleteSource AutoCompleteSource { get; set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public AutoCompleteMode AutoCompleteMode { get;  set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public int MaxLength { get; set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public FlatStyle FlatStyle {get; set;}

        public override bool Focused { get; }

        public override object DataSource
        {
            get
            {
                return picker.ItemsSource;
            }
            set
            {
                // The value is cast, not converted: a source that is not an IList throws
                // InvalidCastException, while null passes through.
                picker.ItemsSource = (IList)value;
            }
        }

        public override ImageLayout BackgroundImageLayout { get; set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public event EventHandler SelectedIndexChanged;

        public override System.Drawing.Size MaximumSize {get; set;}
        public override System.Drawing.Size MinimumSize {get; set;}

        public override string Text {
            get => picker.Title;
            set => picker.Title = value;
        }

        public int SelectionLength {get; set;}

        public bool Sorted {
            get {
                return Items.Sorted;
            }
            set {
                Items.Sorted = value;
            }
        }

        [Obsolete("Сохранено для обратной совместимости")]
        public int DropDownHeight { get; set; }

        [Obsolete("Сохранено для обратной совместимости")]
        public int DropDownWidth { get; set; }

        object selectedItem;

        /// <summary>
        /// True only while the SelectedItem setter moves the picker, so the index event that move
        /// raises neither overwrites selectedItem nor fires ValueChanged.
        /// </summary>
        bool blocked;

        public object SelectedItem
        {
            get => selectedItem;
            set {
                selectedItem = value;
                blocked = true;
                // Picker items are strings, so the value is found by its Convert.ToString text:
                // with items "A" and "B", value "B" gives index 1, while text not in the list
                // gives -1 and no selection.
                picker.SelectedIndex = picker.Items.IndexOf(Convert.ToString(value));
                blocked = false;
            }
        }

        /// <summary>
        /// A stored value only: assigning it does not move the picker.
        /// </summary>
        public override int SelectedIndex { get; set; }
          
        void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!blocked) {
                // Index -1 means nothing is picked and gives null; otherwise, for example, index 2
                // gives Items[2], which passes through the setter under the blocked flag.
                SelectedItem =  picker.SelectedIndex != -1 ? Items[picker.SelectedIndex] : null;
                SelectedIndex = picker.SelectedIndex;
                // Fires after both selection properties are updated, so listeners read the new
                // state.
                OnValueChanged(EventArgs.Empty);
            }
        }

        protected override Size DefaultSize { get; }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        public void Select(int start, int length)
        {

        }

        protected override void RefreshItem(int index)
        {
        }

        protected override void SetItemsCore(IList value)
        {
        }
    }
}

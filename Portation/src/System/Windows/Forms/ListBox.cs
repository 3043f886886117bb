/*
 * Presents a Windows Forms–style ListBox on top of a Xamarin.Forms ListView whose rows are
 * CustomCell instances showing ListItem objects. Items wraps the list view's item source, and the
 * list view's ItemSelected event drives SelectedItem, SelectedIndex and SelectedItems before
 * SelectedIndexChanged is raised. Font and fore color are held on the ListBox and pushed into
 * every ListItem, whose property-change notifications reach the cells through bindings.
 * SelectedObjectCollection.Add goes the other way, moving the list view's selection to an item
 * through SetSelection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class ListBox : ListControl
    {
        public Xamarin.Forms.ListView listView;
        public override View View => listView;

        private ObjectCollection itemsCollection;
        private SelectedObjectCollection selectedItemsCollection;
        public ListBox() : base()
        {
            // Each cell starts with the ListBox as its binding context, which lets
            // OnBindingContextChanged copy the control's font and color before the cell is bound
            // to its row item.
            listView = new Xamarin.Forms.ListView() { HasUnevenRows = true,
                ItemTemplate = new DataTemplate(() => { return new CustomCell { BindingContext = this }; })
            };
            // ObjectCollection receives the list view; ItemsSource and the item lookups used below
            // come from it.
            itemsCollection = new ObjectCollection(listView);
            selectedItemsCollection = new SelectedObjectCollection(this);

            // The lambda passes this, not the list view, as sender, so SelectedIndexChanged
            // subscribers receive the ListBox.
            listView.ItemSelected += (object sender, SelectedItemChangedEventArgs args) => OnSelectedIndexChanged(this, args);

            InnerViews.Add(listView);
        }

        private Portation.Font fontInternal = Portation.Font.Default;
        protected override Portation.Font FontInternal { get => fontInternal; set { fontInternal = value; RefreshFont(); } }
        private void RefreshFont()
        {
            // The foreach casts each ItemsSource entry to ListItem, so the source must hold only
            // ListItem objects; each assignment raises PropertyChanged and updates the bound cell.
            foreach (ListItem i in itemsCollection.ItemsSource)
                i.Font = FontInternal;
        }

        private Xamarin.Forms.Color foreColorInternal = Xamarin.Forms.Color.Black;
        protected override Xamarin.Forms.Color ForeColorInternal { get => foreColorInternal; set { foreColorInternal = value; RefreshForeColor(); } }

        private void RefreshForeColor()
        {
            foreach (ListItem i in itemsCollection.ItemsSource)
                i.ForeColor = ForeColorInternal;
        }
        public virtual int ItemHeight { get; set; }
        public ObjectCollection Items { get => itemsCollection; }
        public override int SelectedIndex { get;set; }
        public object SelectedItem { get; set; }

        public void SetSelection(object item)
        {
            // Finds the caller's item by its position in Items and selects the ItemsSource entry
            // at that position, which is the object the list view holds.
            listView.SelectedItem = Items.ItemsSource[Items.IndexOf(item)];
        }

        public virtual SelectionMode SelectionMode {
            // The list view only distinguishes None from Single, so any other mode written through
            // the setter reads back as Single.
            get => listView.SelectionMode == ListViewSelectionMode.None ? SelectionMode.None : SelectionMode.Single;
            set => listView.SelectionMode = SelectionModeConvert(value);
        }
        /// <summary>
        /// The selected item is captured before resorting and selected again afterward so the list
        /// view's selection follows the item to its new position.
        /// </summary>
        public bool Sorted { get => Items.Sorted; set { var item = SelectedItem; Items.Sorted = value; if (item != null) SetSelection(item); } }
        public override string Text { get; set; }
        public int TopIndex { get; set; }
        public SelectedObjectCollection SelectedItems { get => selectedItemsCollection; }
        public event EventHandler SelectedIndexChanged;
        private void OnSelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Index -1 means no selection, leaving SelectedItem null and SelectedItems empty.
            // AddSimple is used instead of Add because Add calls SetSelection, which would set the
            // list view's selection again from inside its own selection handler.
            SelectedItems.Clear();
            SelectedItem = e.SelectedItemIndex != -1 ? Items[e.SelectedItemIndex] : null;
            SelectedIndex = e.SelectedItemIndex;
            if(SelectedItem != null) 
                SelectedItems.AddSimple(SelectedItem);
            SelectedIndexChanged?.Invoke(sender, e);
        }

        private ListViewSelectionMode SelectionModeConvert(SelectionMode value)
        {
            return value switch
            {
                SelectionMode.None => ListViewSelectionMode.None,
                _ => ListViewSelectionMode.Single,
            };
        }


        public int GetItemHeight(int index)
        {
            // Returns 0 for every index.
            return 0;
        }

        protected virtual void OnDrawItem(DrawItemEventArgs e)
        {

        }
        /// <summary>
        /// Overrides the abstract ListControl members with no action.
        /// </summary>
        protected override void RefreshItem(int index)
        {
        }
        protected override void SetItemsCore(IList items)
        {
        }
    }
    /// <summary>
    /// Row model for the list view: each setter stores the value and raises PropertyChanged with
    /// the property's name, even when the value is unchanged, which the CustomCell bindings on
    /// Title, Font and ForeColor react to.
    /// </summary>
    public class ListItem : INotifyPropertyChanged
    {
        private string title;
        private Portation.Font font;
        private Xamarin.Forms.Color color;

        public string Title
        {
            get { return title; }
            set
            {
                title = value; 
                OnPropertyChanged(nameof(Title));
            }
        }

        public Portation.Font Font
        {
            get { return font; }
            set 
            {
                font = value; 
                OnPropertyChanged(nameof(Font));
            }
        }

        public Xamarin.Forms.Color ForeColor
        {
            get { return color; }
            set 
            { 
                color = value;
                OnPropertyChanged(nameof(ForeColor));
            }
        }
        public ListItem(string title)
        {
            Title = title;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName]string prop = "")
             => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }

    class CustomCell : ViewCell
    {
        /// <summary>
        /// Hides ViewCell.View with a CustomLabel-typed accessor; the getter casts, so the cell's
        /// view must be the CustomLabel the constructor sets.
        /// </summary>
        public new Portation.CustomLabel View { get => (Portation.CustomLabel)base.View; set => base.View = value; }
        /// <summary>
        /// These instance fields read the static name strings, which are initialized before any
        /// instance field, so the names are set when the properties are created.
        /// </summary>
        public BindableProperty FontProperty = BindableProperty.Create(FONT_PROPERTY, typeof(Portation.Font), typeof(CustomCell), Portation.Font.Default,
            BindingMode.OneWay, propertyChanged: OnFontPropertyChanged);
        public BindableProperty ForeColorProperty = BindableProperty.Create(FORE_COLOR_PROPERTY, typeof(Xamarin.Forms.Color), typeof(CustomCell), null,
            BindingMode.OneWay, propertyChanged: OnForeColorPropertyChanged);

        static string TITLE_PROPERTY = "Title";
        static string FONT_PROPERTY = "Font";
        static string FORE_COLOR_PROPERTY = "ForeColor";

        public CustomCell() : base()
        {
            View = new Portation.CustomLabel();
            View.SetBinding(Xamarin.Forms.Label.TextProperty, TITLE_PROPERTY);
            // Title binds straight onto the label's text, while Font and ForeColor bind to the
            // cell's own properties whose change callbacks copy the values onto the label.
            this.SetBinding(FontProperty, FONT_PROPERTY);
            this.SetBinding(ForeColorProperty, FORE_COLOR_PROPERTY);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only the initial context, the ListBox set by the item template, matches; later
            // contexts such as a ListItem leave the label to the bindings.
            if (BindingContext is ListBox listBox)
            {
                View.TextColor = listBox.ForeColor;
                View.Font = listBox.Font;
            }
        }
        private static void OnFontPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = bindable as CustomCell;
            // A null or non-Font value fails the pattern and is skipped, so an item without its
            // own font keeps the one copied from the ListBox.
            if (cell != null && newValue is Portation.Font font)
            {
                if (cell?.View != null)
                    cell.View.Font = font;
            }
        }
        private static void OnForeColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = bindable as CustomCell;
            // Color.Default is skipped, leaving the label's current color in place.
            if (cell != null && (Xamarin.Forms.Color)newValue != Xamarin.Forms.Color.Default)
            {
                if (cell?.View != null)
                    cell.View.TextColor = (Xamarin.Forms.Color)newValue;
            }
        }
    }

    public class SelectedObjectCollection : ObjectCollection
    {
        private ListBox owner;
        public SelectedObjectCollection(ListBox owner)
        {
            this.owner = owner;
        }
        /// <summary>
        /// Appends without touching the list view, for use when the list view already holds the
        /// selection.
        /// </summary>
        public int AddSimple(object item)
        {
            return AddInternal(item);
        }

        /// <summary>
        /// Appends and then moves the list view's selection to the item; when the list view reports
        /// that change, OnSelectedIndexChanged clears and refills this collection with the single
        /// selected item.
        /// </summary>
        public int Add(object item)
        {
            var index = AddInternal(item);
            owner.SetSelection(item);
            return index;
        }
    }
}

/*
 * Exercises the Windows Forms-style controls of the Portation layer, each of which builds a
 * Xamarin.Forms view that the tests inspect after setting properties or simulating input on it.
 * Platform services are initialized before any control is made. Tests that need layout or a page
 * mark views as platform-enabled, so layout and action sheets work without a device. Shared
 * statics are set by the tests themselves and, where needed, cleared again: the popup stack,
 * MessagingCenter subscriptions, the dependency service and the file picker hook.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xamarin.Forms;
using Xunit;
using SwfButton = System.Windows.Forms.Button;
using SwfLabel = System.Windows.Forms.Label;

namespace Tests.Portation
{
    /// <summary>
    /// One job per control family, seen through the Xamarin.Forms views the controls own.
    /// </summary>
    public class ControlsTests
    {
        public ControlsTests()
        {
            // Called from the constructor, so it runs before each test, since xUnit builds a new
            // instance per test.
            ClientApp.Droid.PlatformServices.Init();
        }

        [Fact]
        public void ButtonTextAndAlignmentReachItsLabel()
        {
            // BackColor takes a Xamarin.Forms colour directly. The button's view is a Frame
            // holding a Grid that contains the label.
            var button = new SwfButton { Text = "OK", TextAlign = ContentAlignment.BottomRight, BackColor = Xamarin.Forms.Color.Red };

            var frame = (Frame)button.View;
            var text = ((Grid)frame.Content).Children.OfType<global::Portation.CustomLabel>().Single();
            Assert.Equal("OK", text.Text);
            // BottomRight maps to End on both axes: bottom gives vertical End and right gives
            // horizontal End.
            Assert.Equal((TextAlignment.End, TextAlignment.End), (text.VerticalTextAlignment, text.HorizontalTextAlignment));
            Assert.Equal(Xamarin.Forms.Color.Red, frame.BackgroundColor);
            // Layout sizes only views marked platform-enabled, so the grid's children, the grid
            // and the frame are all flagged first.
            foreach (var view in ((Grid)frame.Content).Children.Append(frame.Content).Append(frame))
                ((IVisualElementController)view).IsPlatformEnabled = true;
            frame.Layout(new Xamarin.Forms.Rectangle(0, 0, 200, 50));
            // In a 200 by 50 frame the label gets 190 by 40 at the origin, 10 less than the frame
            // in each dimension.
            Assert.Equal(new Xamarin.Forms.Rectangle(0, 0, 190, 40), text.Bounds);
        }

        [Fact]
        public void TextBoxWithMaskShowsTemplateAndGivesTypedText()
        {
            // In the mask each 0 marks a digit place, shown as an underscore, while every other
            // character is literal.
            var textBox = new TextBox(false) { Mask = "+7 (000) 000" };
            var entry = (Entry)textBox.View;
            Assert.Equal("+7 (___) ___", entry.Text);

            entry.Text = "+7 (916) 12";

            // The entry keeps showing the template with unfilled places as underscores, while Text
            // returns spaces there. The typed "12" fills two of the three last digit places,
            // leaving one blank.
            Assert.Equal("+7 (916) 12_", entry.Text);
            Assert.Equal("+7 (916) 12 ", textBox.Text);
        }

        [Fact]
        public void ComboBoxSelectionFollowsPicker()
        {
            var comboBox = new ComboBox();
            comboBox.Items.Add("B");
            comboBox.Items.Add("A");
            // Sorting after the adds reorders the picker items to A, B. Index 1 then picks B, and
            // ValueChanged reports it.
            comboBox.Sorted = true;
            object changed = null;
            comboBox.ValueChanged += (s, e) => changed = comboBox.SelectedItem;
            var picker = (Picker)comboBox.View;

            picker.SelectedIndex = 1;

            Assert.Equal(new[] { "A", "B" }, picker.Items);
            Assert.Equal("B", changed);
            Assert.Equal(1, comboBox.SelectedIndex);
            // Selection also flows the other way: setting SelectedItem moves the picker's index.
            comboBox.SelectedItem = "A";
            Assert.Equal(0, picker.SelectedIndex);
        }

        [Fact]
        public void ListBoxSelectionFromTheListView()
        {
            var listBox = new ListBox();
            listBox.Items.Add(10);
            listBox.Items.Add(20);
            int raised = 0;
            listBox.SelectedIndexChanged += (s, e) => raised++;

            // Selection is made on the inner list view, as a user tap would be. The items there
            // are ListItem wrappers with text titles.
            listBox.listView.SelectedItem = listBox.Items.ItemsSource[1];

            Assert.Equal(new[] { "10", "20" }, listBox.Items.ItemsSource.Cast<ListItem>().Select(i => i.Title));
            // One selection raises SelectedIndexChanged exactly once, and the selected item is the
            // original int, not its title.
            Assert.Equal(1, raised);
            Assert.Equal(20, listBox.SelectedItem);
            Assert.Equal(new object[] { 20 }, listBox.SelectedItems.Cast<object>());
        }

        /// <summary>
        /// None stays None, while Multiple is reduced to Single on the list view and reads back as
        /// Single.
        /// </summary>
        [Theory]
        [InlineData(SelectionMode.None, ListViewSelectionMode.None, SelectionMode.None)]
        [InlineData(SelectionMode.Multiple, ListViewSelectionMode.Single, SelectionMode.Single)]
        public void ListBoxSelectionMode(SelectionMode mode, ListViewSelectionMode viewMode, SelectionMode read)
        {
            var listBox = new ListBox { SelectionMode = mode };

            Assert.Equal(viewMode, listBox.listView.SelectionMode);
            Assert.Equal(read, listBox.SelectionMode);
        }

        [Fact]
        public void GroupBoxChildrenGoInsideTheFrameAtTheirBounds()
        {
            var groupBox = new GroupBox { Text = "Address" };
            var label = new SwfLabel { Left = 10, Top = 20, Width = 100, Height = 30 };

            groupBox.Controls.Add(label);

            // The group box view is a StackLayout whose second child is a Frame around an
            // AbsoluteLayout. Controls added to the box land in that inner layout.
            var inner = (AbsoluteLayout)((Frame)((StackLayout)groupBox.View).Children[1]).Content;
            Assert.Same(label.View, inner.Children.Single());
            // The label's Left, Top, Width and Height become its layout bounds. Right and Bottom
            // follow as 10 + 100 and 20 + 30.
            Assert.Equal(new Xamarin.Forms.Rectangle(10, 20, 100, 30), AbsoluteLayout.GetLayoutBounds(label.View));
            Assert.Equal((110, 50), (label.Right, label.Bottom));
            Assert.Same(groupBox, label.Parent);
            groupBox.Controls.Remove(label);
            // Removing the control also takes its view out of the inner layout.
            Assert.Empty(inner.Children);
        }

        [Fact]
        public void FormBackButtonClosesOnlyWhenAHandlerAllows()
        {
            var form = new Form(false);
            var closed = 0;
            form.FormClosed += (s, e) => closed++;
            form.FormClosing += (s, e) => e.Cancel = closed > 0;

            // A press returns false when closing goes ahead. The first press finds closed at 0, so
            // FormClosing allows it and FormClosed counts 1. The second press is cancelled,
            // returns true and adds no count.
            Assert.False(form.Page.SendBackButtonPressed());
            Assert.True(form.Page.SendBackButtonPressed());
            Assert.Equal(1, closed);
        }

        [Fact]
        public async Task PopupFormIsPushedAbovetheNavigationStack()
        {
            // A form made with true is a popup: pushing it places its page on top of the global
            // popup stack.
            var form = new Form(true);
            var navigation = new Xamarin.Forms.NavigationPage(new ContentPage());

            await form.FormPage.PushAsync(navigation);

            Assert.Same(form.Page, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last());
            // The popup stack is global, so the test pops its own page again.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
            Assert.DoesNotContain(form.Page, Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task InvokeRunsOnTheMainThread()
        {
            var control = new SwfLabel();

            // A new control reports InvokeRequired on the test thread. Inside Invoke the delegate
            // sees it false, and BeginInvoke returns a Task<object> holding the delegate's boxed
            // result.
            Assert.True(control.InvokeRequired);
            Assert.False((bool)control.Invoke(new Func<bool>(() => control.InvokeRequired)));
            Assert.Equal(5, await (Task<object>)control.BeginInvoke(new Func<int>(() => 5)));
        }

        [Fact]
        public async Task ContextMenuClicksThePickedItem()
        {
            var form = new Form(false);
            ((IVisualElementController)form.Page).IsPlatformEnabled = true;
            var menu = new ContextMenuStrip();
            var copy = new ToolStripMenuItem { Text = "Copy" };
            menu.Items.Add(copy);
            menu.Items.Add(new ToolStripSeparator());
            var clicked = new TaskCompletionSource<bool>();
            copy.Click += (s, e) => clicked.SetResult(true);
            string[] shown = null;
            // The action sheet is answered through MessagingCenter instead of a device. The
            // handler records the offered buttons and picks "Copy", which must fire that item's
            // Click.
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                shown = args.Buttons.ToArray();
                args.SetResult("Copy");
            });

            menu.Show(form, "Cancel");

            // The click is awaited with a five-second limit rather than checked right after Show.
            Assert.True(await clicked.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // The separator is not offered, and the cancel text is passed apart from the buttons.
            Assert.Equal(new[] { "Copy" }, shown);
            // The subscription is global, so it is removed to leave later tests free to install
            // their own handler.
            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
        }

        [Fact]
        public void ContextMenuDismissedClicksNothing()
        {
            var form = new Form(false);
            ((IVisualElementController)form.Page).IsPlatformEnabled = true;
            var menu = new ContextMenuStrip();
            var blank = new ToolStripMenuItem { Text = "" };
            menu.Items.Add(blank);
            var clicked = 0;
            blank.Click += (s, e) => clicked++;
            // A null answer means the sheet was dismissed. The item with empty text must still not
            // be clicked.
            MessagingCenter.Subscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => args.SetResult(null));

            menu.Show(form, "Cancel");

            MessagingCenter.Unsubscribe<Page, Xamarin.Forms.Internals.ActionSheetArguments>(this, Page.ActionSheetSignalName);
            Assert.Equal(0, clicked);
        }

        [Fact]
        public void StripAndTabCollectionsTakeAddedItems()
        {
            var image = ImageSource.FromFile("copy.png");
            var items = new ContextMenuStrip().Items;
            var tabs = new TabControl();

            // Adding an image alone yields an item carrying that image. Adding text, image and a
            // null handler yields a second item, so the count is 2.
            Assert.Same(image, items.Add(image).ImageSource);
            var copy = items.Add("Copy", image, null);
            Assert.Equal((image, "Copy", 2), (copy?.ImageSource, copy?.Text, items.Count));
            tabs.TabPages.Add(new TabPage("One"));
            Assert.Empty(tabs.TabPages);
        }

        [Fact]
        public void ToolTipHintsSitBesideTheFieldAndReplaceEachOther()
        {
            var panel = new Panel();
            var field = new TextBox(false) { Left = 50, Top = 10, Width = 200, Height = 30 };
            var mark = new SwfLabel();
            panel.Controls.Add(field);
            panel.Controls.Add(mark);

            // The one-argument form gives the field a "?" hint placed in its parent. The
            // four-argument form adds a separate label tagged with the field, and calling it again
            // replaces that label rather than adding a second one.
            field.SetToolTip("Help");
            field.SetToolTip(mark, "old", ContentAlignment.MiddleRight, "Asterisk");
            field.SetToolTip(mark, "Required", ContentAlignment.MiddleRight, "Asterisk");

            Assert.Equal("?", field.Hint.Text);
            Assert.Same(panel, field.Hint.Parent);
            // The hint sits at the field's right edge, 50 + 200 = 250, level with the field's top.
            Assert.Equal((250, 10), (field.Hint.Left, field.Hint.Top));
            var hint = panel.Controls.Cast<Control>().Single(c => c.Tag == field);
            Assert.Equal("Required", hint.Text);
            // The tagged label starts at 250 + 5 + 20 = 275, at the same top, and its view becomes
            // the first child of the panel's absolute layout.
            Assert.Equal((250 + 5 + 20, 10), (hint.Left, hint.Top));
            Assert.Same(hint.View, ((AbsoluteLayout)panel.View).Children[0]);
        }

        [Fact]
        public void CalendarTogglesMonthsAndMarksEvents()
        {
            // The wrapper takes the plugin calendar it is given, so commands run on the inner
            // calendar reach the wrapper's events.
            var inner = new Xamarin.Plugin.Calendar.Controls.Calendar { MonthYear = new DateTime(2026, 3, 1) };
            var calendar = new System.Windows.Forms.Calendar(inner);
            var shown = 0;
            var months = 0;
            calendar.CalendarShow += (s, e) => shown++;
            calendar.MonthYearChanged += (s, e) => months++;

            // With the section hidden, one toggle shows it and raises CalendarShow once.
            // NextMonthCommand then moves the inner calendar a month ahead, and the wrapper
            // reports one MonthYearChanged.
            calendar.CalendarSectionShown = false;
            calendar.ShowHideCalendarCommand();
            inner.NextMonthCommand.Execute(null);
            // Only the dictionary's dates are checked afterwards, as the keys of the inner
            // calendar's event collection.
            calendar.EventCreate(new Dictionary<DateTime, List<string>> { [new DateTime(2026, 4, 2)] = new List<string> { "Meeting" } });

            Assert.True(calendar.CalendarSectionShown);
            Assert.Equal(1, shown);
            Assert.Equal((new DateTime(2026, 4, 1), 1), (calendar.MonthYear, months));
            Assert.Equal(new[] { new DateTime(2026, 4, 2) }, inner.Events.Keys);
        }

        [Fact]
        public void ClipboardKeepsText()
        {
            System.Windows.Forms.Clipboard.SetText("copied");

            Assert.True(System.Windows.Forms.Clipboard.ContainsText());
            Assert.Equal("copied", System.Windows.Forms.Clipboard.GetText());
        }

        private class FileTypeNames : global::Portation.Customs.IFileType
        {
            public string[] GetFileTypes(global::Portation.FileTypes fileTypes) =>
                fileTypes == global::Portation.FileTypes.All ? new[] { "*/*" } : fileTypes.ToString().Split(", ");
        }

        [Theory]
        [InlineData("Image|Pdf", "image/x-raw||", new[] { "Image", "Pdf", "image/x-raw" })]
        [InlineData(null, null, new[] { "*/*" })]
        public async Task FileDialogFiltersReachThePicker(string filter, string filterAndroid, string[] types)
        {
            // Registering the lookup and replacing the picker hook lets the dialog's request be
            // captured and answered without a device.
            DependencyService.RegisterSingleton<global::Portation.Customs.IFileType>(new FileTypeNames());
            Xamarin.Essentials.PickOptions asked = null;
            Xamarin.Essentials.FilePicker.Choose = (options, multiple) =>
            {
                asked = options;
                // Multiple selection returns two paths, while single selection returns null, which
                // the dialog reports as Cancel.
                return Task.FromResult<IEnumerable<string>>(multiple ? new[] { "/tmp/a.pdf", "/tmp/b.png" } : null);
            };
            var dialog = new FileDialog { Title = "Pick", FilterAndroid = filterAndroid, Filter = filter, Multiselect = true };

            Assert.Equal(DialogResult.OK, await dialog.ShowDialog());

            Assert.Equal(new[] { "/tmp/a.pdf", "/tmp/b.png" }, dialog.FileNames);
            Assert.Equal("Pick", asked.PickerTitle);
            Assert.Equal(types, asked.FileTypes.Value);
            dialog.Multiselect = false;
            Assert.Equal(DialogResult.Cancel, await dialog.ShowDialog());
        }
    }
}

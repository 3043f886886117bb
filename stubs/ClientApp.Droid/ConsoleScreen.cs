// Stand-in for Android drawing the application's pages (the head in ClientApp.Droid): the current page as numbered text, and typed commands that act on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Portation.Customs;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DeviceOrientation = Portation.Customs.DeviceOrientation;

namespace ClientApp.Droid
{
    /// <summary>
    /// Draws the current page whenever its text changes: title, toolbar items (m1, m2...), the
    /// views in reading order with a number on each one that takes input, then the open question
    /// (an alert, an action sheet or the file picker, answers a1, a2...) and the toast.
    /// </summary>
    class ConsoleScreen
    {
        public const string HELP = "commands: N text = type into N | t N = tap N | p N K = pick item K of N | m N = toolbar item N | a N = answer N | f path;path = pick files (f alone cancels) | back | quit";

        private class Item
        {
            public Action Tap;
            public Action<string> Type;
            public Action<int> Pick;
        }

        private class FileQuestion
        {
            public PickOptions Options;
            public bool Multiple;
            public TaskCompletionSource<IEnumerable<string>> Answer;
        }

        private Application app => Application.Current;
        private readonly List<Item> items = new List<Item>();
        private readonly List<ToolbarItem> toolbarItems = new List<ToolbarItem>();
        private readonly List<object> questions = new List<object>();
        private readonly ConditionalWeakTable<object, View> rowViews = new ConditionalWeakTable<object, View>();
        private string toast;
        private DateTime toastEnd;
        private Page shownPage;
        private string shownText;

        public DeviceOrientation Orientation { get; set; }

        public bool Closed { get; set; }

        /// <summary>
        /// Alerts and action sheets come from the pages through MessagingCenter, which holds this
        /// subscriber weakly: the caller keeps the screen.
        /// </summary>
        public ConsoleScreen()
        {
            // On Android, Xamarin.Forms answers these signals by showing a dialog at once. Here an
            // alert or action sheet is only queued: it is written under the page by the next Draw
            // and settled by an "a N" or "back" command, one at a time in arrival order.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, question) => questions.Add(question));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, question) => questions.Add(question));
            FilePicker.Choose = (options, multiple) =>
            {
                var question = new FileQuestion { Options = options, Multiple = multiple, Answer = new TaskCompletionSource<IEnumerable<string>>() };
                Device.BeginInvokeOnMainThread(() => questions.Add(question));
                return question.Answer.Task;
            };
        }

        /// <summary>
        /// An Android toast shows over the screen and goes away by itself. Here it is only a line
        /// that Draw adds while DateTime.Now is before toastEnd.
        /// </summary>
        public void ShowToast(string message, TimeSpan duration)
        {
            toast = message;
            toastEnd = DateTime.Now + duration;
        }

        /// <summary>
        /// The top modal page (popups are modal pages) or the navigation's current page. The
        /// pages on the way are shown by the platform (their alerts reach this screen); a page
        /// that becomes current appears, the one it replaces disappears.
        /// </summary>
        public Page CurrentPage()
        {
            if (app.MainPage != null)
                app.MainPage.IsPlatformEnabled = true;
            Page page = app.MainPage?.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            while (page is NavigationPage navigationPage && navigationPage.CurrentPage != null)
            {
                page.IsPlatformEnabled = true;
                page = navigationPage.CurrentPage;
            }
            if (page != shownPage)
            {
                shownPage?.SendDisappearing();
                shownPage = page;
                if (page != null)
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                }
            }
            return page;
        }

        /// <summary>
        /// Writes the screen when it differs from the one written last.
        /// </summary>
        public void Refresh()
        {
            string text = Draw();
            if (text != shownText)
            {
                shownText = text;
                Console.WriteLine(text);
            }
        }

        public string Draw()
        {
            items.Clear();
            toolbarItems.Clear();
            var text = new StringBuilder();
            Page page = CurrentPage();
            if (page == null)
                return string.Empty;
            text.AppendLine($"==== {page.Title} ====  ({Orientation})");
            toolbarItems.AddRange(page.ToolbarItems);
            if (toolbarItems.Count > 0)
                text.AppendLine(string.Join("  ", toolbarItems.Select((item, i) => $"[m{i + 1} {item.Text}]")));
            Walk(page, text, string.Empty);
            object question = questions.FirstOrDefault();
            if (question != null)
            {
                text.AppendLine("----");
                foreach (string line in QuestionLines(question))
                    text.AppendLine(line);
            }
            if (toast != null && DateTime.Now < toastEnd)
                text.AppendLine($"~ {toast} ~");
            return text.Append("> ").ToString();
        }

        private IEnumerable<string> QuestionLines(object question)
        {
            switch (question)
            {
                case AlertArguments alert:
                    return new[] { alert.Title, alert.Message, string.Join("  ", AlertButtons(alert).Select((button, i) => $"[a{i + 1} {button}]")) };
                case ActionSheetArguments sheet:
                    return new[] { sheet.Title }.Concat(SheetButtons(sheet).Select((button, i) => $"[a{i + 1} {button}]"));
                case FileQuestion file:
                    return new[] { $"{file.Options.PickerTitle} ({string.Join(", ", file.Options.FileTypes?.Value ?? new[] { "*/*" })})", file.Multiple ? "f path;path..." : "f path" };
            }
            return Enumerable.Empty<string>();
        }

        private static List<string> AlertButtons(AlertArguments alert) =>
            new[] { alert.Accept, alert.Cancel }.Where(button => button != null).ToList();

        private static List<string> SheetButtons(ActionSheetArguments sheet) =>
            new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(button => button != null).ToList();

        /// <summary>
        /// Answers the open question with its answer number, or cancels it with 0.
        /// </summary>
        private void Answer(int number, string files = null)
        {
            object question = questions.FirstOrDefault();
            questions.Remove(question);
            switch (question)
            {
                case AlertArguments alert:
                    alert.SetResult(number == 1 && alert.Accept != null);
                    break;
                case ActionSheetArguments sheet:
                    var buttons = SheetButtons(sheet);
                    sheet.SetResult(number >= 1 && number <= buttons.Count ? buttons[number - 1] : sheet.Cancel);
                    break;
                case FileQuestion file:
                    file.Answer.SetResult(string.IsNullOrWhiteSpace(files) ? null : files.Split(';').Select(path => path.Trim()));
                    break;
            }
        }

        private void Walk(Element element, StringBuilder text, string indent)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string line = null;
            Item item = null;
            switch (element)
            {
                case Label label:
                    line = label.FormattedText?.ToString() ?? label.Text;
                    break;
                case InputView input when input is Entry || input is Editor || input is SearchBar:
                    // Android masks a password entry with dots, while here each character becomes
                    // an asterisk. So "abc" shows as [***], and an empty or null text shows as [].
                    string value = input is Entry entry && entry.IsPassword ? new string('*', input.Text?.Length ?? 0) : input.Text;
                    line = $"[{value}] {input.Placeholder}";
                    if (!input.IsReadOnly)
                        item = new Item { Type = typed => { input.Text = typed; (input as Entry)?.SendCompleted(); } };
                    break;
                case Picker picker:
                    line = $"{picker.Title}: <{picker.SelectedItem}>  " + string.Join(" | ", picker.Items.Select((option, i) => $"{i + 1} {option}"));
                    item = new Item { Pick = number => picker.SelectedIndex = number - 1 };
                    break;
                case DatePicker datePicker:
                    line = $"date <{datePicker.Date:d}>";
                    item = new Item { Type = typed => datePicker.Date = DateTime.Parse(typed) };
                    break;
                case TimePicker timePicker:
                    line = $"time <{timePicker.Time}>";
                    item = new Item { Type = typed => timePicker.Time = TimeSpan.Parse(typed) };
                    break;
                case Button button:
                    line = $"({button.Text})";
                    item = new Item { Tap = button.SendClicked };
                    break;
                case ImageButton imageButton:
                    line = "(image button)";
                    item = new Item { Tap = imageButton.SendClicked };
                    break;
                case Switch toggle:
                    line = toggle.IsToggled ? "[on]" : "[off]";
                    item = new Item { Tap = () => toggle.IsToggled = !toggle.IsToggled };
                    break;
                case CheckBox checkBox:
                    line = checkBox.IsChecked ? "[x]" : "[ ]";
                    item = new Item { Tap = () => checkBox.IsChecked = !checkBox.IsChecked };
                    break;
                case Slider slider:
                    line = $"slider <{slider.Value}> {slider.Minimum}..{slider.Maximum}";
                    item = new Item { Type = typed => slider.Value = double.Parse(typed) };
                    break;
                case ActivityIndicator indicator:
                    line = indicator.IsRunning ? "(working...)" : null;
                    break;
                case ProgressBar progressBar:
                    line = $"progress {progressBar.Progress:P0}";
                    break;
                case RefreshView refreshView:
                    line = refreshView.IsRefreshing ? "(refreshing...)" : "(pull to refresh)";
                    item = new Item { Tap = () => refreshView.IsRefreshing = true };
                    break;
                // Android draws an image, but here an Image writes no line, gets no number and is
                // not walked further.
                case Image _:
                    return;
            }
            if (item == null && element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                line = line ?? "(tap)";
                item = new Item { Tap = () => tap.SendTapped(view) };
            }
            if (item != null && element is VisualElement control && !control.IsEnabled)
                item = null;
            if (item != null)
            {
                items.Add(item);
                line = $"{items.Count}: {line}";
            }
            if (!string.IsNullOrEmpty(line))
                text.Append(indent).AppendLine(line.Replace("\n", "\n" + indent));
            switch (element)
            {
                case ListView listView:
                    WalkListView(listView, text, indent);
                    return;
                case CollectionView collectionView:
                    WalkCollectionView(collectionView, text, indent);
                    return;
            }
            IEnumerable<Element> children = element.LogicalChildren;
            // Forms place their controls by position: read them top to bottom, left to right.
            if (element is AbsoluteLayout)
                children = children.OrderBy(child => (child as View)?.Y ?? 0).ThenBy(child => (child as View)?.X ?? 0).ToList();
            foreach (Element child in children.ToList())
                Walk(child, text, indent);
        }

        private void WalkListView(ListView listView, StringBuilder text, string indent)
        {
            if (listView.IsPullToRefreshEnabled)
            {
                items.Add(new Item { Tap = listView.BeginRefresh });
                text.Append(indent).AppendLine($"{items.Count}: " + (listView.IsRefreshing ? "(refreshing...)" : "(pull to refresh)"));
            }
            var cells = listView.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                Cell cell = cells[i];
                int index = i;
                items.Add(new Item { Tap = () => listView.NotifyRowTapped(index, cell) });
                string row = cell is TextCell textCell ? $"{textCell.Text} {textCell.Detail}" : string.Empty;
                text.Append(indent).AppendLine($"{items.Count}: - {row}");
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Walk(viewCell.View, text, indent + "    ");
            }
        }

        /// <summary>
        /// A row's view is made from the template once per item and kept with it.
        /// </summary>
        private void WalkCollectionView(CollectionView collectionView, StringBuilder text, string indent)
        {
            foreach (object entry in collectionView.ItemsSource?.Cast<object>().ToList() ?? new List<object>())
            {
                object row = entry;
                if (collectionView.SelectionMode != SelectionMode.None)
                {
                    items.Add(new Item { Tap = () => collectionView.SelectedItem = row });
                    text.Append(indent).AppendLine($"{items.Count}: -");
                }
                else
                    text.Append(indent).AppendLine("-");
                View view = rowViews.GetValue(row, key =>
                {
                    DataTemplate template = collectionView.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(key, collectionView) : collectionView.ItemTemplate;
                    var made = template?.CreateContent() as View ?? new Label { Text = key.ToString() };
                    made.BindingContext = key;
                    made.Parent = collectionView;
                    return made;
                });
                Walk(view, text, indent + "    ");
            }
        }

        /// <summary>
        /// Carries out one typed command; a wrong one is answered with the help line.
        /// </summary>
        public async Task Execute(string command)
        {
            string[] words = command.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            int number = 0;
            try
            {
                switch (words[0])
                {
                    case "":
                        shownText = null;
                        return;
                    case "quit":
                        Closed = true;
                        return;
                    case "back":
                        await Back();
                        return;
                    case "a" when int.TryParse(rest, out number) && questions.Count > 0:
                        Answer(number);
                        return;
                    case "f" when questions.FirstOrDefault() is FileQuestion:
                        Answer(0, rest);
                        return;
                    case "m" when int.TryParse(rest, out number) && number >= 1 && number <= toolbarItems.Count:
                        ((IMenuItemController)toolbarItems[number - 1]).Activate();
                        return;
                    case "t" when int.TryParse(rest, out number) && Numbered(number)?.Tap != null:
                        items[number - 1].Tap();
                        return;
                    case "p" when rest.Split(' ') is string[] pick && pick.Length == 2 && int.TryParse(pick[0], out number) && Numbered(number)?.Pick != null && int.TryParse(pick[1], out int option):
                        items[number - 1].Pick(option);
                        return;
                    default:
                        if (int.TryParse(words[0], out number) && Numbered(number)?.Type != null)
                        {
                            items[number - 1].Type(rest);
                            return;
                        }
                        break;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return;
            }
            Console.WriteLine(HELP);
        }

        private Item Numbered(int number) => number >= 1 && number <= items.Count ? items[number - 1] : null;

        /// <summary>
        /// Android's back key: an open question is cancelled, then the top popup or modal page
        /// closes, then the page may take it; a page that does not leaves the application.
        /// </summary>
        private async Task Back()
        {
            Page main = app.MainPage;
            Page modal = main.Navigation.ModalStack.LastOrDefault();
            if (questions.Count > 0)
                Answer(0);
            else if (modal is PopupPage && PopupNavigation.Instance.PopupStack.Contains(modal))
                await PopupNavigation.Instance.PopAsync();
            else if (modal != null)
                await main.Navigation.PopModalAsync();
            else if (!main.SendBackButtonPressed())
                Closed = true;
        }
    }
}

/*
 * Opens the help-desk forms through FormEngine against an EngineServer fixture and checks them
 * through the Xamarin.Forms views they build. Issues are seeded by posting JSON to the server's
 * helpdesk/issues endpoint, then a user is connected and the issue list form is shown from an
 * embedded resource. Helpers dig the RefreshView, the CollectionView items and the tap recognizers
 * out of the panel's view tree. Polling with Until covers the asynchronous refresh and send paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using HelpDesk.HelpDeskDataPanel;
using Newtonsoft.Json.Linq;
using WorkflowForms;
using WorkflowForms.Controls;
using WorkflowFormsTests;
using Xamarin.Forms;
using Xunit;

namespace HelpDeskTests
{
    /// <summary>
    /// The help-desk forms opened by the engine against the engine stand-in's help desk. Alone, since
    /// they change the shared connection and the app's server address.
    /// </summary>
    [CollectionDefinition(NAME, DisableParallelization = true)]
    public class HelpDeskCollection : ICollectionFixture<EngineServer>
    {
        /// <summary>
        /// HelpDeskTests joins the collection by this name, and that is how it receives the shared
        /// EngineServer.
        /// </summary>
        public const string NAME = "Help desk";
    }

    [Collection(HelpDeskCollection.NAME)]
    public class HelpDeskTests
    {
        /// <summary>
        /// One client serves every test, seeding and reading issues directly on the server, outside
        /// the forms.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();
        private readonly EngineServer server;

        public HelpDeskTests(EngineServer server)
        {
            this.server = server;
            // The value is discarded; FormEngine.App is read only for the effect of touching it,
            // before the server address is set.
            _ = FormEngine.App;
            WorkflowFormsApp.AppParameters.ServerUrl = server.Url;
        }

        private async Task<WorkflowForm> ShowList(string user)
        {
            // Connecting first decides whose issues the list form loads.
            await server.Connect(user);
            return await FormEngine.Show("resource://HelpDesk/XML/HelpDeskTask.xml");
        }

        private Task Post(string user, string type, string message) =>
            http.PostAsync(server.Url + "helpdesk/issues", new StringContent(new JObject { ["user"] = user, ["type"] = type, ["message"] = message }.ToString(), Encoding.UTF8, "application/json"));

        private static RefreshView Refresh(IControl panel) => Refresh(panel.GetWindowsControl);

        /// <summary>
        /// The panel's view is a StackLayout whose first child is the RefreshView wrapping the
        /// CollectionView. These casts fail if that layout changes.
        /// </summary>
        private static RefreshView Refresh(System.Windows.Forms.Control panel) => (RefreshView)((StackLayout)panel.View).Children[0];

        private static List<DataItem> Items(IControl panel) => Items(panel.GetWindowsControl);

        private static List<DataItem> Items(System.Windows.Forms.Control panel) => (List<DataItem>)((CollectionView)Refresh(panel).Content).ItemsSource;

        /// <summary>
        /// Searches depth first. The first view carrying a tap recognizer gets a synthetic tap and
        /// the search stops; otherwise the children are tried in order, and Any also stops at the
        /// first hit.
        /// </summary>
        private static bool Tap(Element element)
        {
            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
            {
                tap.SendTapped(view);
                return true;
            }
            return element.LogicalChildren.Any(Tap);
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, then asserts once more, so a timeout
        /// fails with the condition still false.
        /// </summary>
        private static async Task Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                await Task.Delay(100);
            Assert.True(done());
        }

        [Fact]
        public async Task ListShowsTheUsersIssuesTapsAndRefreshes()
        {
            await Post("list-user", "Error", "first");
            await Post("someone-else", "Error", "not mine");
            WorkflowForm form = await ShowList("list-user");
            IControl panel = form.GetControl("IssueList");

            // The other user's issue is filtered out, leaving one item. The tuple compares title,
            // description, status and unread flag in a single assertion.
            DataItem item = Assert.Single(Items(panel));
            Assert.Equal(("Error", "first", "New", true), (item.Title, item.Description, item.StatusTitle, item.IsUnread));
            Assert.Equal(form.GetLocalizedText("no_issues"), panel.GetProperty("EmptyText", null));

            string changed = null;
            panel.PropertyChange += (sender, name) => changed = name;
            // The card is built from the item template by hand and bound to the item, since the
            // collection view is never rendered here.
            View card = (View)((CollectionView)Refresh(panel).Content).ItemTemplate.CreateContent();
            card.BindingContext = item;
            Assert.True(Tap(card));
            // Tapping a card stores its item id in ClickedItemId and raises PropertyChange with
            // that property's name.
            Assert.Equal((item.Id, "ClickedItemId"), (panel.GetProperty("ClickedItemId", null), changed));

            await Post("list-user", "Question", "second");
            // Setting IsRefreshing starts the reload. The wait ends only once the new issue is
            // listed and refreshing has stopped.
            Refresh(panel).IsRefreshing = true;
            await Until(() => Items(panel).Count == 2 && !Refresh(panel).IsRefreshing);
            Assert.Equal("second", Items(panel)[1].Description);
        }

        [Theory]
        [InlineData("ItemBackColor", "#123456")]
        [InlineData("ItemBorderColor", "#654321")]
        [InlineData("ItemTimeColor", "#ABCDEF")]
        [InlineData("EmptyText", "Nothing yet")]
        public async Task PropertySetIsReadBack(string property, string value)
        {
            IControl panel = (await ShowList("property-user")).GetControl("IssueList");
            // SetProperty takes its value inside a dictionary under the key "Value", while
            // GetProperty returns the plain value.
            panel.SetProperty(property, new Dictionary<string, object> { { "Value", value } });
            Assert.Equal(value, panel.GetProperty(property, null));
        }

        [Theory]
        [InlineData(null, "Crash report")]
        [InlineData("Typed instead", "Typed instead")]
        public async Task AddFormSendsTheIssueItIsGiven(string typed, string sent)
        {
            // A fresh user name keeps this test's issue apart from those posted by other tests.
            string user = Guid.NewGuid().ToString("N");
            await server.Connect(user);
            // The form becomes the active Windows Forms form, with the passed text already filled
            // in as the message.
            await WorkflowFormsApp.ShowHelpDeskForm("Crash report", WorkflowFormsApp.HelpDeskTaskType.Error);
            WorkflowForm form = (WorkflowForm)System.Windows.Forms.Form.ActiveForm;
            var textBox = (System.Windows.Forms.TextBox)form.GetControl("MessageText").GetWindowsControl;
            Assert.Equal("Crash report", textBox.Text);

            if (typed != null)
                textBox.Text = typed;
            // Sending is done by tapping, so the helper finds the tap recognizer inside the
            // button's view.
            Assert.True(Tap(form.GetControl("SendButton").GetWindowsControl.View));

            await Until(() => form.IsClosed);
            // Reading the user's issues from the server proves exactly one was sent. Any typed
            // text replaces the prefilled one.
            JToken issue = Assert.Single(JArray.Parse(await http.GetStringAsync(server.Url + "helpdesk/issues?user=" + user)));
            Assert.Equal(("Error", sent, "New"), ((string)issue["type"], (string)issue["message"], (string)issue["status"]));
        }

        [Fact]
        public void FillDataItemsSkipsRowsWithoutId()
        {
            ClientApp.Droid.PlatformServices.Init();
            var panel = new System.Windows.Forms.HelpDeskDataPanelControl();
            // Rows that are empty or have a null first column are skipped. The kept row's id 5
            // becomes the string "5".
            panel.FillDataItems(new[] { new object[0], new object[] { null, DateTime.Now }, new object[] { 5, DateTime.Now, true, false, "Error", "text", null, "New" } });
            Assert.Equal("5", Assert.Single(Items(panel)).Id);
        }

        [Theory]
        [InlineData(4, 4)]
        [InlineData(400, 300)]
        public void DataItemShortDescriptionAndDate(int length, int shortLength)
        {
            DateTime date = new DateTime(2026, 12, 14, 10, 5, 0);
            // Surrounding spaces are trimmed, and a 400-character text is cut to 300 while a
            // 4-character one stays whole. VisibleDate comes back in the current culture's general
            // short format.
            var item = new DataItem { Description = " " + new string('a', length) + " ", VisibleDate = date };
            Assert.Equal(new string('a', shortLength), item.DescriptionShort);
            Assert.Equal(date.ToString("g"), item.VisibleDate);
        }
    }
}

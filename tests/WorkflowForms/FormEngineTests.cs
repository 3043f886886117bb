/*
 * Tests load forms through the shared FormEngine application and check what WorkflowForm builds
 * from them: sections from an included file, parameters passed in, form properties, the localized
 * title, conditions that drive appropriation, checking and execution, XML errors that name their
 * node, and a child form's back-button handling. Each test gets its own copy of the forms
 * directory, because the forms write files such as store.txt beside themselves. Membership in the
 * FormEngine.COLLECTION collection keeps these tests from running in parallel with each other
 * while they share one application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common;
using WorkflowForms;
using WorkflowForms.Exceptions;
using Xunit;

namespace WorkflowFormsTests
{
    /// <summary>
    /// Forms from tests/WorkflowForms/Forms built by WorkflowForm as the application builds them;
    /// the plug-ins they name are the stand-ins of stubs/WorkflowPlugins.
    /// </summary>
    [Collection(FormEngine.COLLECTION)]
    public class FormEngineTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test case, so this runs once per test and writes to
        /// store.txt never reach another test.
        /// </summary>
        private readonly string directory = FormEngine.CopyForms();

        /// <summary>
        /// The file name is resolved against this instance's copied directory, so the form and
        /// anything it reads or writes come from that copy.
        /// </summary>
        private Task<WorkflowForm> Show(string file, Dictionary<string, object> parameters = null) => FormEngine.Show(Path.Combine(directory, file), parameters);

        private static Dictionary<string, object> Value(object value) => FormEngine.Value(value);

        /// <summary>
        /// The group name goes in under the "Value" key, and the result is cast to bool, so the
        /// property has to return a boolean.
        /// </summary>
        private static bool CheckingFired(WorkflowForm form, string group) => (bool)form.GetProperty("CheckingFired", Value(group));

        [Fact]
        public async Task IncludedFileAddsItsSections()
        {
            // The store file is written before the form is shown so that the "Saved" data
            // connection finds Age 7 on load; it uses the same tab-separated name and value layout
            // that the execution test reads back later.
            File.WriteAllText(Path.Combine(directory, "store.txt"), "Age\t7\n");
            WorkflowForm form = await Show("Main.xml");

            Assert.Equal(Xamarin.Forms.Color.FromRgba(255, 0, 0, 255), form.GetColor("Red"));
            Assert.True(form.GetFont("Big").Font.FontAttributes.HasFlag(Xamarin.Forms.FontAttributes.Bold));
            Assert.Equal("10", form.GetParameter("Limit").GetValue());
            // The value comes back as the string "7" read from the file, not as a number.
            Assert.Equal("7", form.GetDataConnection("Saved").GetProperty("Age", null));
            Assert.NotNull(form.GetSetDataConnection("Store"));
            Assert.False(form.GetAccessPointValue("CanSave"));
            Assert.NotNull(form.GetCommand("SaveAge"));
            Assert.Equal("Note", form.GetControl("Note").Name);
            Assert.False(form.GetCondition("TooOld").GetValue());
        }

        [Fact]
        public async Task ParametersInAndFormProperties()
        {
            // Parameters passed to Show are matched by name; Age keeps its int type, so GetValue
            // returns 5 rather than the string form seen for Limit.
            WorkflowForm form = await Show("Main.xml", new Dictionary<string, object> { { "Age", 5 } });
            Assert.Equal(5, form.GetParameter("Age").GetValue());

            // SetProperty takes its new value in a dictionary under "Value", which is what the
            // Value helper builds.
            form.SetProperty("Title", Value("Renamed"));
            Assert.Equal("Renamed", form.GetProperty("Title", null));
            // Assert.Throws matches the exact type, so an unknown property must throw a plain
            // Exception whose message contains the property's name.
            Exception e = Assert.Throws<Exception>(() => form.GetProperty("NoSuchProperty", null));
            Assert.Contains("NoSuchProperty", e.Message);
        }

        [Fact]
        public async Task TitleComesFromLocalizedTexts()
        {
            WorkflowForm form = await Show("Main.xml");
            // The expected title is built from the localized "workflow_systems" text plus " -
            // Engine test", so the test passes in any language.
            Assert.Equal(StringManager.GetSysString("workflow_systems") + " - Engine test", form.Text);
        }

        [Fact]
        public async Task ConditionDrivesAppropriationAndChecking()
        {
            WorkflowForm form = await Show("Main.xml", new Dictionary<string, object> { { "Age", 5 } });
            Assert.Null(form.GetControl("Note").GetProperty("Value", null));
            Assert.True(CheckingFired(form, "Required"));
            Assert.False(CheckingFired(form, "Age"));

            // The asserts that follow run with no wait, so changing the parameter re-evaluates the
            // condition at once: Note now holds 20, and the two check groups have traded states.
            form.GetParameter("Age").SetValue(20);

            Assert.Equal(20, form.GetControl("Note").GetProperty("Value", null));
            Assert.False(CheckingFired(form, "Required"));
            Assert.True(CheckingFired(form, "Age"));
        }

        [Fact]
        public async Task ExecutionRunsCommandsWhenConditionTurnsTrue()
        {
            WorkflowForm form = await Show("Main.xml");
            string store = Path.Combine(directory, "store.txt");
            IParameter age = form.GetParameter("Age");

            // Going to 20 makes the condition true, so SaveAge runs once and store.txt holds Age
            // 20.
            age.SetValue(20);
            Assert.Equal("Age\t20", File.ReadAllText(store).Trim());
            // 30 keeps the condition true and nothing is written, so commands run when the
            // condition changes to true, not on every change of value.
            age.SetValue(30);
            Assert.Equal("Age\t20", File.ReadAllText(store).Trim());
            // 3 makes the condition false without a write; 40 makes it true again, so the commands
            // run a second time and the file then holds 40.
            age.SetValue(3);
            age.SetValue(40);
            Assert.Equal("Age\t40", File.ReadAllText(store).Trim());
        }

        [Theory]
        [InlineData("BadColor.xml", "Red=\"12\"")]
        [InlineData("BadAppropriation.xml", "Missing=\"Value\"")]
        public async Task BadXmlNamesTheNode(string file, string node)
        {
            // The message has to contain the text of the offending node, for example Red="12" from
            // BadColor.xml.
            InvalidXmlException e = await Assert.ThrowsAsync<InvalidXmlException>(() => Show(file));
            Assert.Contains(node, e.Message);
        }

        private static Xamarin.Forms.Page Current => WorkflowFormsApp.MainNvigationPage.CurrentPage;

        /// <summary>
        /// The back press runs on the main thread and is awaited, so the check of Current comes
        /// after the press.
        /// </summary>
        private static Task Back() => Xamarin.Forms.Device.InvokeOnMainThreadAsync(() => WorkflowFormsApp.MainNvigationPage.SendBackButtonPressed());

        [Fact]
        public async Task ChildFormOpensWithItsParametersAndBackClosesItUnlessLocked()
        {
            WorkflowForm form = await Show("Plugins.xml");
            // The child form becomes Form.ActiveForm, and its From parameter shows the value the
            // opener passed in.
            await form.GetCommand("OpenChild").Execute();
            WorkflowForm child = (WorkflowForm)System.Windows.Forms.Form.ActiveForm;
            Assert.Equal("Plugins", child.GetParameter("From").GetValue());
            bool closed = false;
            child.FormClosed += (sender, e) => closed = true;

            // Any Guid can be the lock key, but the same value must go to RemoveLockPanel to lift
            // that lock.
            Guid command = Guid.NewGuid();
            child.AddLockPanel(command);
            await Back();
            Assert.Same(child.Page, Current);
            child.RemoveLockPanel(command);
            // With the lock gone, back closes the child: FormClosed fires, IsClosed is true, and
            // the opener's page is on top again.
            await Back();

            Assert.True(closed && child.IsClosed);
            Assert.Same(form.Page, Current);
        }
    }
}

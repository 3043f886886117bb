/*
 * Builds Controls.xml through FormEngine, passing a validation style and a two-row table as
 * parameters. It then checks how the form's own objects behave: property reads and writes and
 * their bindings, context menus built from XML, validation marks placed beside an object whose
 * check fails, and the status bar's busy and lock animations. Each test copies the forms again and
 * shows a new form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common;
using FormObjects.Animation.Aliases;
using FormObjects.Transparent;
using WorkflowForms;
using WorkflowForms.ContextMenus.Abstract;
using WorkflowForms.Controls;
using WorkflowForms.Validation;
using Xunit;

namespace WorkflowFormsTests
{
    /// <summary>
    /// The form's own objects, menus, validation marks and status bar, on Controls.xml built by
    /// WorkflowForm; its object is the TextBox stand-in of stubs/WorkflowPlugins.
    /// </summary>
    [Collection(FormEngine.COLLECTION)]
    public class FormControlsTests
    {
        private readonly string directory = FormEngine.CopyForms();

        /// <summary>
        /// The validation type decides how the mark looks. Rows feeds the Pick menu, each row
        /// holding an id and a text.
        /// </summary>
        private async Task<WorkflowForm> Show(string validationType = "Asterisk")
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ValidationType", validationType },
                { "Rows", new object[][] { new object[] { 1, "One" }, new object[] { 2, "Two" } } }
            };
            return await FormEngine.Show(Path.Combine(directory, "Controls.xml"), parameters);
        }

        private static Dictionary<string, object> Value(object value) => FormEngine.Value(value);

        /// <summary>
        /// Reads the texts of the menu's items, in order.
        /// </summary>
        private static string[] Texts(IContextMenu menu) => menu.GetContextMenu().Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        [Fact]
        public async Task ObjectPropertiesFollowBindingsAndSetProperty()
        {
            WorkflowForm form = await Show();
            IControl note = form.GetControl("Note");
            // Before any change, the object has left 10 and ForeColor Red, and it stays hidden
            // until the Shown parameter is set.
            Assert.Equal(10, note.GetProperty("left", null));
            Assert.Equal("Red", note.GetProperty("ForeColor", null));
            Assert.False(note.Visible);

            form.GetParameter("Shown").SetValue(true);
            // A colour name is turned into the form's colour, and Value sets the text of the
            // underlying control.
            note.SetProperty("ForeColor", Value("Blue"));
            note.SetProperty("Value", Value("typed"));

            Assert.True(note.Visible);
            Assert.Equal(form.GetColor("Blue"), note.GetWindowsControl.ForeColor);
            Assert.Equal("typed", note.GetWindowsControl.Text);
            // An unknown property name is named in the exception on both read and write. A value
            // dictionary with no Value entry is rejected with a message naming Value.
            Assert.Contains("Size", Assert.Throws<Exception>(() => note.GetProperty("Size", null)).Message);
            Assert.Contains("Size", Assert.Throws<Exception>(() => note.SetProperty("Size", Value(1))).Message);
            Assert.Contains("Value", Assert.Throws<Exception>(() => note.SetProperty("Width", new Dictionary<string, object>())).Message);
        }

        [Fact]
        public async Task ContextMenusAreBuiltFromXml()
        {
            WorkflowForm form = await Show();
            Assert.Equal(new[] { "Open" }, Texts(form.GetContextMenu("Menu")));
            form.GetParameter("Shown").SetValue(true);
            // Delete appears once Shown is true, when GetContextMenu is called again. Site gets
            // the built-in open-link and copy-link items.
            Assert.Equal(new[] { "Open", "Delete" }, Texts(form.GetContextMenu("Menu")));
            Assert.Equal(new[] { StringManager.GetSysString("open_link"), StringManager.GetSysString("copy_link") }, Texts(form.GetContextMenu("Site")));

            IContextMenu pick = form.GetContextMenu("Pick");
            Assert.Equal(new[] { "One", "Two" }, Texts(pick));
            // Clicking the last item selects the second row, whose id, 2, becomes SelectedValue.
            pick.GetContextMenu().Items.Cast<ToolStripItem>().Last().OnClick(EventArgs.Empty);
            Assert.Equal(2, pick.GetProperty("SelectedValue", null));
        }

        [Theory]
        [InlineData("Asterisk")]
        [InlineData("Flat")]
        public async Task FiredCheckingMarksTheObject(string validationType)
        {
            WorkflowForm form = await Show(validationType);
            IControl note = form.GetControl("Note");
            Control box = note.GetWindowsControl;
            // The form holds exactly one validation mark, already visible because the object's
            // check fails when the form opens.
            AbstractValidation mark = form.Controls.Cast<Control>().OfType<AbstractValidation>().Single();

            Assert.True(mark.Visible);
            // An Asterisk mark starts at the object's right edge, and a Flat mark ends at its left
            // edge. A control tagged with the object carries the check's message.
            Assert.Equal(validationType == "Asterisk" ? box.Right : box.Left, validationType == "Asterisk" ? mark.Left : mark.Right);
            Assert.Contains(form.Controls.Cast<Control>(), c => c.Tag == box && c.Text == "Fill in the note");

            // Typing a value passes the check and hides the mark.
            note.SetProperty("Value", Value("typed"));
            Assert.False(mark.Visible);
        }

        [Fact]
        public async Task StatusBarShowsBusyStateAndLock()
        {
            WorkflowForm form = await Show();
            // Busy shows Work. A lock animation set while busy replaces Done once, when busy ends,
            // and the next busy cycle ends in Done again.
            form.IsBusy = true;
            Assert.Equal(AnimationType.Work, form.CurrentAnimationType);
            form.SetLockAnimation(AnimationType.Error);
            form.IsBusy = false;
            Assert.Equal(AnimationType.Error, form.CurrentAnimationType);
            form.IsBusy = true;
            form.IsBusy = false;
            Assert.Equal(AnimationType.Done, form.CurrentAnimationType);

            Guid command = Guid.NewGuid();
            // The lock panel is keyed by the command's Guid. It shows the locked text while the
            // status bar shows Work. Removing it with the same Guid takes the panel away and
            // returns the status bar to Done.
            form.AddLockPanel(command);
            form.ToggleLockPanel();
            TransparentPanel panel = form.Controls.Cast<Control>().OfType<TransparentPanel>().Single();
            Assert.Equal(AnimationType.Work, form.CurrentAnimationType);
            Assert.Contains(((Xamarin.Forms.Grid)panel.View).Children, v => v.IsVisible && ((Xamarin.Forms.Label)v).Text == StringManager.GetSysString("form_locked"));

            form.RemoveLockPanel(command);
            Assert.Empty(form.Controls.Cast<Control>().OfType<TransparentPanel>());
            Assert.Equal(AnimationType.Done, form.CurrentAnimationType);
        }
    }
}

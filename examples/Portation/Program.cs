// Example of the Portation library: a form built from WinForms-like controls, and what the
// Xamarin.Forms views behind it hold.
using System;
using System.Drawing;
using System.Windows.Forms;
using Xamarin.Forms;

ClientApp.Droid.PlatformServices.Init();

var form = new Form(false) { Text = "Order", AutoScroll = true };
var caption = new System.Windows.Forms.Label { Text = "Phone", Left = 10, Top = 10, Width = 120, Height = 30, TextAlign = ContentAlignment.MiddleRight };
var phone = new TextBox(false) { Mask = "+7 (000) 000-00-00", Left = 140, Top = 10, Width = 200, Height = 30 };
var delivery = new ComboBox { Text = "Delivery", Left = 10, Top = 50, Width = 330, Height = 40 };
delivery.Items.Add("Courier");
delivery.Items.Add("Pickup");
var details = new GroupBox { Text = "Details", Left = 10, Top = 100, Width = 330, Height = 120 };
var note = new TextBox(true) { Left = 5, Top = 5, Width = 310, Height = 80 };
details.Controls.Add(note);
var send = new System.Windows.Forms.Button { Text = "Send", Left = 10, Top = 230, Width = 330, Height = 44 };
// The handler reads phone, delivery and note at click time, so it prints the values that the
// simulated input below puts in.
send.Click += (sender, e) => Console.WriteLine($"Send clicked: {phone.Text}, {delivery.SelectedItem}, \"{note.Text}\"");

foreach (var control in new Control[] { caption, phone, delivery, details, send })
    form.Controls.Add(control);

// What a user would do: type a phone number, pick a way of delivery, write a note, tap Send.
((Entry)phone.View).Text = "9161234567";
((Picker)delivery.View).SelectedIndex = 1;
((Editor)note.View).Text = "Ring twice";
// Only tap recognizers that need a single tap are run, so a double-tap recognizer on the same view
// would not fire.
foreach (var recognizer in send.View.GestureRecognizers)
    if (recognizer is TapGestureRecognizer tap && tap.NumberOfTapsRequired == 1)
        tap.Command.Execute(null);

Console.WriteLine($"{form.Page.GetType().Name} \"{form.Page.Title}\"");
Print(form.View, 1);

static void Print(Element element, int depth)
{
    // A view never given layout bounds keeps AbsoluteLayout's default of AutoSize (-1) for its
    // width. The check below therefore prints no position for it.
    var bounds = AbsoluteLayout.GetLayoutBounds(element as BindableObject);
    string text = element switch
    {
        Xamarin.Forms.Label label => $" text=\"{label.Text}\" align={label.VerticalTextAlignment}/{label.HorizontalTextAlignment}",
        InputView input => $" text=\"{input.Text}\"",
        Picker picker => $" title=\"{picker.Title}\" items=[{string.Join(", ", picker.Items)}] selected={picker.SelectedIndex}",
        _ => string.Empty
    };
    // The indent is two spaces per depth, so the form's view at depth 1 starts two spaces in and
    // each nested level adds two more.
    Console.WriteLine($"{new string(' ', depth * 2)}{element.GetType().Name}{(bounds.Width > 0 ? $" at {bounds.X},{bounds.Y} {bounds.Width}x{bounds.Height}" : "")}{text}");
    // The recursion goes through every logical child, so the note inside the group box is printed
    // one level under it.
    foreach (var child in ((IElementController)element).LogicalChildren)
        Print(child, depth + 1);
}

/*
 * Checks the small conversion rules of the ported controls through their public setters and the
 * Xamarin.Forms views they build. It covers which characters a mask symbol accepts and how a
 * masked entry fills its text, how WinForms alignments map onto text alignments and layout
 * options, and how button images and orientation are applied. It also covers how a link label cuts
 * its text, how fonts compare and carry decorations, and how key data splits. Each case sets one
 * property and then reads back the wrapped View, the property itself, or both, so a conversion is
 * checked in both directions where it has two.
 */
using System.Drawing;
using System.Windows.Forms;
using Portation.Behaviors;
using Xamarin.Forms;
using Xunit;
using PFont = Portation.Font;
using SwfButton = System.Windows.Forms.Button;
using SwfLabel = System.Windows.Forms.Label;

namespace Tests.Portation
{
    /// <summary>
    /// The rules the controls rest on: masks, alignment and layout conversions, fonts, keys.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test case, so platform services are initialised
        /// before each case, ahead of any control that creates a view.
        /// </summary>
        public RulesTests()
        {
            ClientApp.Droid.PlatformServices.Init();
        }

        /// <summary>
        /// Each row pairs a typed character with a mask symbol. 0 takes a digit but not an
        /// underscore, and 9 also takes a space. # takes a sign but not a letter. L takes a letter
        /// and ? takes an underscore. &amp; takes a symbol but not a period, and A refuses an
        /// underscore. The mask characters in the last two rows, which have no listed rule, take
        /// what is typed.
        /// </summary>
        [Theory]
        [InlineData('5', '0', true)]
        [InlineData('_', '0', false)]
        [InlineData(' ', '9', true)]
        [InlineData('-', '#', true)]
        [InlineData('a', '#', false)]
        [InlineData('z', 'L', true)]
        [InlineData('_', '?', true)]
        [InlineData('$', '&', true)]
        [InlineData('.', '&', false)]
        [InlineData('_', 'A', false)]
        [InlineData('_', 'а', true)]
        [InlineData('.', 'x', true)]
        public void MaskSymbolsAcceptTheirInput(char symbol, char maskSymbol, bool valid)
        {
            Assert.Equal(valid, symbol.IsValidMask(maskSymbol));
        }

        /// <summary>
        /// Literals of the mask appear on their own and empty slots show as underscores. With "+7
        /// (000)" and "5", the 5 fills the first slot and the other two show "_". Text beyond the
        /// mask is dropped. In "12a4" the letter is refused by a 0 slot and nothing after it is
        /// placed, so the 4 never shows. A backslash makes the next 0 a literal.
        /// </summary>
        [Theory]
        [InlineData("+7 (000)", "5", "+7 (5__)")]
        [InlineData("+7 (000)", "+7 (123)4", "+7 (123)")]
        [InlineData("000-000", "12a4", "12_-___")]
        [InlineData("LL-00", "ab12", "ab-12")]
        [InlineData("\\0-00", "", "0-__")]
        public void MaskedBehaviorShapesTheText(string mask, string typed, string shown)
        {
            // The box is single-line, so its View is the Entry that is read below.
            var textBox = new TextBox(false) { Mask = mask };

            textBox.Text = typed;

            Assert.Equal(shown, ((Entry)textBox.View).Text);
        }

        [Fact]
        public void MaskedBehaviorShapesAPlainEntry()
        {
            var entry = new Entry();
            // The behaviour works on a bare Entry as well: attaching it and then setting the text
            // gives the same padding, so "12" becomes "12_-_".
            entry.Behaviors.Add(new MaskedBehavior { Mask = "000-0" });

            entry.Text = "12";

            Assert.Equal("12_-_", entry.Text);
        }

        /// <summary>
        /// The row part of a ContentAlignment sets the vertical text alignment and the column part
        /// sets the horizontal one; for example, BottomCenter gives End and Center. The last row
        /// combines two top alignments into a value that is no single named alignment, and it maps
        /// to Center and Start.
        /// </summary>
        [Theory]
        [InlineData(ContentAlignment.TopLeft, TextAlignment.Start, TextAlignment.Start)]
        [InlineData(ContentAlignment.MiddleCenter, TextAlignment.Center, TextAlignment.Center)]
        [InlineData(ContentAlignment.BottomCenter, TextAlignment.End, TextAlignment.Center)]
        [InlineData(ContentAlignment.TopRight, TextAlignment.Start, TextAlignment.End)]
        [InlineData(ContentAlignment.TopLeft | ContentAlignment.TopRight, TextAlignment.Center, TextAlignment.Start)]
        public void LabelAlignmentConvertsBothWays(ContentAlignment alignment, TextAlignment vertical, TextAlignment horizontal)
        {
            var label = new SwfLabel { TextAlign = alignment };
            var view = (Xamarin.Forms.Label)label.View;

            Assert.Equal((vertical, horizontal), (view.VerticalTextAlignment, view.HorizontalTextAlignment));
            // The expression picks out the combined row, the only one here that has the TopRight
            // flag without being TopRight. That row reads back as MiddleLeft, while every named
            // alignment reads back unchanged.
            Assert.Equal(alignment.HasFlag(ContentAlignment.TopRight) && alignment != ContentAlignment.TopRight ? ContentAlignment.MiddleLeft : alignment, label.TextAlign);
        }

        [Theory]
        [InlineData(false, HorizontalAlignment.Right, TextAlignment.End, HorizontalAlignment.Right)]
        [InlineData(false, HorizontalAlignment.Center, TextAlignment.Center, HorizontalAlignment.Center)]
        [InlineData(true, HorizontalAlignment.Right, TextAlignment.Start, HorizontalAlignment.Left)]
        public void TextBoxAlignmentOnlyForSingleLine(bool multiline, HorizontalAlignment alignment, TextAlignment viewAlignment, HorizontalAlignment read)
        {
            var textBox = new TextBox(multiline) { TextAlign = alignment };

            // A multi-line box's view is not an Entry, so Start is compared in its place, and its
            // TextAlign reads back as Left whatever was set.
            Assert.Equal(viewAlignment, textBox.View is Entry entry ? entry.HorizontalTextAlignment : TextAlignment.Start);
            Assert.Equal(read, textBox.TextAlign);
        }

        /// <summary>
        /// Layout alignment follows the row and column of the ContentAlignment. The unnamed cast
        /// value in the last row is expected to end up centred vertically and at the start
        /// horizontally.
        /// </summary>
        [Theory]
        [InlineData(ContentAlignment.BottomLeft, "End", "Start")]
        [InlineData(ContentAlignment.MiddleRight, "Center", "End")]
        [InlineData((ContentAlignment)3, "Center", "Start")]
        public void ButtonImageAlignBecomesLayoutOptions(ContentAlignment alignment, string vertical, string horizontal)
        {
            var button = new SwfButton { ImageAlign = alignment };
            // The button's view is a Frame around a Grid. The Grid's second child is the image,
            // and its first child, read in the next test, is the background image.
            var image = ((Grid)((Frame)button.View).Content).Children[1];

            Assert.Equal((vertical, horizontal), (image.VerticalOptions.Alignment.ToString(), image.HorizontalOptions.Alignment.ToString()));
        }

        [Theory]
        [InlineData(ImageLayout.Stretch, Aspect.Fill)]
        [InlineData(ImageLayout.Zoom, Aspect.AspectFit)]
        public void ButtonBackgroundImageLayoutBecomesAspect(ImageLayout layout, Aspect aspect)
        {
            // Stretch becomes Fill, which fills the area; Zoom becomes AspectFit, which keeps the
            // image's proportions while fitting.
            var button = new SwfButton { BackgroundImageLayout = layout };

            Assert.Equal(aspect, ((Xamarin.Forms.Image)((Grid)((Frame)button.View).Content).Children[0]).Aspect);
        }

        [Theory]
        [InlineData("Portrait", 0)]
        [InlineData("LandscapeLeft", -90)]
        [InlineData("PortraitUpsideDown", 180)]
        public void ButtonContentOrientationRotatesItsContent(string orientation, double rotation)
        {
            // The orientation name becomes a rotation of the frame's content in degrees: 0, -90 or
            // 180 in these rows. The name itself is kept, so reading the property gives back the
            // string that was set.
            var button = new SwfButton { ContentOrientation = orientation };

            Assert.Equal(rotation, ((Frame)button.View).Content.Rotation);
            Assert.Equal(orientation, button.ContentOrientation);
        }

        [Fact]
        public void LinkLabelEllipsisKeepsWhatFits()
        {
            var link = new LinkLabel { Width = 120, Height = 30, Font = PFont.SystemFontOfSize(14) };

            // With a 120-by-30 label and a system font of size 14, the 40 characters are cut to
            // the 25 that fit plus "...". The text is set before AutoEllipsis, so the cut is made
            // when the flag turns on. Turning the flag off gives back all 40 characters, so the
            // full text is kept beside the shortened one.
            link.Text = new string('x', 40);
            link.AutoEllipsis = true;

            Assert.Equal(new string('x', 25) + "...", link.Text);
            link.AutoEllipsis = false;
            Assert.Equal(40, link.Text.Length);
        }

        [Fact]
        public void FontKeepsDecorationsOnlyWhereAsked()
        {
            var underlined = PFont.SystemFontOfSize(12, FontAttributes.Bold, TextDecorations.Underline);
            var label = new SwfLabel { Font = underlined };

            Assert.Equal(TextDecorations.Underline, ((Xamarin.Forms.Label)label.View).TextDecorations);
            // WithAttributes drops the underline, while WithAttributesAndTextDecorations keeps the
            // decoration passed to it. Equality counts decorations, so two fonts that differ only
            // in the underline are unequal. Comparing a font with null through == gives false
            // rather than throwing.
            Assert.Equal(TextDecorations.None, underlined.WithAttributes(FontAttributes.Italic).TextDecorations);
            Assert.Equal(TextDecorations.Underline, underlined.WithAttributesAndTextDecorations(FontAttributes.Italic, TextDecorations.Underline).TextDecorations);
            Assert.NotEqual(underlined, PFont.SystemFontOfSize(12, FontAttributes.Bold));
            Assert.True(underlined == PFont.SystemFontOfSize(12, FontAttributes.Bold, TextDecorations.Underline));
            Assert.False(underlined == null);
        }

        [Fact]
        public void KeyDataSplitsIntoCodeAndModifiers()
        {
            // KeyData is split into parts. The low part, 65, becomes both KeyCode and KeyValue.
            // Shift|Control becomes Modifiers, which also sets Shift and Control and leaves Alt
            // false. Setting SuppressKeyPress sets Handled as well, as in WinForms.
            var e = new KeyEventArgs(Keys.Shift | Keys.Control | (Keys)65) { SuppressKeyPress = true };

            Assert.Equal(((Keys)65, Keys.Shift | Keys.Control, 65), (e.KeyCode, e.Modifiers, e.KeyValue));
            Assert.Equal((true, true, false, true), (e.Shift, e.Control, e.Alt, e.Handled));
        }
    }
}

/*
 * Reads one named font from XML attributes into a Portation.Font. Bold and Italic become
 * FontAttributes, while Underline and Strikeout become TextDecorations kept beside the Xamarin
 * font. All four are off unless set.
 */
using System.Xml;
using Xamarin.Forms;

namespace WorkflowForms
{
    /// <summary>
    /// A named font of a form, read from Form/Appearance/FontStyles/FontStyle; the size is
    /// multiplied by the form's scale factor.
    /// </summary>
    public class FontStyle
    {
        public FontStyle(XmlNode node, IWorkflowForm form, float scaleFactor)
        {
            this.Name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, "Name");
            // Example: Size="10" with a scale factor of 1.5 gives a 15-point font.
            double size = XmlParser.GetRequiredAttributeValue<double>(form, node, string.Empty, "Size") * scaleFactor;
            string family = XmlParser.GetAttributeValue<string>(form, node, string.Empty, "Family", null);

            FontAttributes attributes = FontAttributes.None;
            if (XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Bold", false))
                attributes |= FontAttributes.Bold;
            if (XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Italic", false))
                attributes |= FontAttributes.Italic;

            TextDecorations decorations = TextDecorations.None;
            if (XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Underline", false))
                decorations |= TextDecorations.Underline;
            if (XmlParser.GetAttributeValue<bool>(form, node, string.Empty, "Strikeout", false))
                decorations |= TextDecorations.Strikethrough;

            // Without a Family attribute the system font of that size is used; otherwise the named
            // family, with the same bold and italic attributes.
            Xamarin.Forms.Font font = family != null ? Xamarin.Forms.Font.OfSize(family, size).WithAttributes(attributes) : Xamarin.Forms.Font.SystemFontOfSize(size, attributes);
            this.Font = new Portation.Font(font, decorations);
        }

        public string Name { get; }

        public Portation.Font Font { get; }
    }
}

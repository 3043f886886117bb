/*
 * Checks BaseXmlParser against one small form document. It covers typed required reads, defaults
 * for absent attributes or nodes, InvalidXmlException messages for missing or unparsable values,
 * and IndentXml's pretty printing.
 */
using System.Xml;
using Common;
using WorkflowForms.Exceptions;
using Xunit;

namespace CommonTests
{
    public class BaseXmlParserTests
    {
        readonly XmlDocument form = new XmlDocument();

        public BaseXmlParserTests()
        {
            Locale.Init();
            form.LoadXml("<Form><Color Name=\"Red\" Alpha=\"128\" Width=\"wide\" /></Form>");
        }

        [Fact]
        public void ReadsRequiredAndOptionalAttributes()
        {
            Assert.Equal(128, BaseXmlParser.GetRequiredAttributeValue<int>(form, "Form/Color", "Alpha"));
            Assert.Equal("Red", BaseXmlParser.GetAttributeValue(form, "Form/Color", "Name", "none"));
            // Size is absent on Color, so the supplied default 7 comes back instead of an
            // exception.
            Assert.Equal(7, BaseXmlParser.GetAttributeValue<int?>(form, "Form/Color", "Size", 7));
            // The path Form/Font matches no node at all, and this still yields the default rather
            // than throwing.
            Assert.Null(BaseXmlParser.GetAttributeValue<string>(form, "Form/Font", "Name", null));
        }

        [Theory]
        [InlineData("Size", "Attribute \"Size\" is not set in Color in Form.")]
        [InlineData("Width", "Invalid value of attribute \"Width\" in Color in Form.")]
        public void MissingOrBadAttributeIsInvalidXml(string attribute, string message)
        {
            // Size is missing and Width holds "wide", which is not an integer. Each message names
            // the attribute and the node path from innermost outward, then carries the element's
            // own XML so the bad node can be found.
            var e = Assert.Throws<InvalidXmlException>(() => BaseXmlParser.GetRequiredAttributeValue<int>(form, "Form/Color", attribute));
            Assert.StartsWith(message, e.Message);
            Assert.Contains("<Color Name=\"Red\"", e.Message);
        }

        [Fact]
        public void IndentsXml()
        {
            // Line endings are normalized, so the two-space indent check holds on any platform.
            Assert.Equal("<a>\n  <b />\n</a>", BaseXmlParser.IndentXml("<a><b/></a>").Replace("\r\n", "\n"));
            // Unclosed input gives an empty string rather than an exception.
            Assert.Equal(string.Empty, BaseXmlParser.IndentXml("<a>"));
        }
    }
}

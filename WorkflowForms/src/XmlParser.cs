using System;
using System.Xml;
using Common;
using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;

namespace WorkflowForms
{
    /// <summary>
    /// Reads the parts of a form's XML: attributes, elements that hold a data binding and elements
    /// that hold a command list. Every failure is an InvalidXmlException with the node's text.
    /// </summary>
    public static class XmlParser
    {
        private const string COMMAND_ELEMENT = "Command";

        public static T GetRequiredAttributeValue<T>(IWorkflowForm form, XmlNode node, string path, string attributeName)
        {
            return BaseXmlParser.GetRequiredAttributeValue<T>(node, path, attributeName);
        }

        public static T GetAttributeValue<T>(IWorkflowForm form, XmlNode node, string path, string attributeName, T defaultValue)
        {
            return BaseXmlParser.GetAttributeValue<T>(node, path, attributeName, defaultValue);
        }

        /// <summary>
        /// Returns null when the node has no such element. The binding's source is added to the
        /// dependencies of the given dependable.
        /// </summary>
        public static IDataBinding GetElementDataBinding(object owner, IWorkflowForm form, XmlNode node, DataBindingProvider provider,
            string elementName, string ownerName, IDependable dependable)
        {
            XmlNode element = node[elementName];
            if (element == null)
                return null;
            try
            {
                return provider.Create(owner, element, form, dependable);
            }
            catch (Exception e)
            {
                throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), elementName, ownerName, owner.GetType().Name)
                    + Environment.NewLine + Logger.IndentXml(element.OuterXml), e);
            }
        }

        /// <summary>
        /// Reads the element's Command children, each naming a command of the form. A missing
        /// element gives the default value unless it is required.
        /// </summary>
        public static CommandSequence GetCommands(object owner, IWorkflowForm form, XmlNode node, string elementName, bool isRequired,
            CommandSequence defaultValue)
        {
            XmlNode element = node[elementName];
            if (element == null)
            {
                if (isRequired)
                    throw new InvalidXmlException(string.Format(StringManager.GetLogString("element_not_found"), elementName, Logger.IndentXml(node.OuterXml)));
                return defaultValue;
            }
            CommandSequence sequence = new CommandSequence(form);
            foreach (XmlNode commandNode in element.SelectNodes(COMMAND_ELEMENT))
                sequence.Add(GetRequiredAttributeValue<string>(form, commandNode, string.Empty, "Name"));
            return sequence;
        }
    }
}

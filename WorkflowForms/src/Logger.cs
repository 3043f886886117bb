using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace WorkflowForms
{
    /// <summary>
    /// Writes the program's log through System.Diagnostics.Trace (on the device its listener is the system
    /// log; a host adds its own TraceListener to see it elsewhere).
    /// </summary>
    public static class Logger
    {
        public static void Write(LogEntry entry)
        {
            string message = entry.Form is WorkflowForm form ? form.GetPath() + ": " + entry.Message : entry.Message;

            switch (entry.Severity)
            {
                case EventLogEntryType.Error:
                case EventLogEntryType.FailureAudit:
                    Trace.TraceError(message);
                    break;
                case EventLogEntryType.Warning:
                    Trace.TraceWarning(message);
                    break;
                default:
                    Trace.TraceInformation(message);
                    break;
            }
        }

        /// <summary>
        /// Returns the XML laid out one element per line with indents, for error messages; text that does not
        /// read as XML is returned as it is.
        /// </summary>
        public static string IndentXml(string xml)
        {
            try
            {
                var result = new StringBuilder();
                using (var reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                using (var writer = XmlWriter.Create(result, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
                    writer.WriteNode(reader, true);
                return result.ToString();
            }
            catch (XmlException)
            {
                return xml;
            }
        }
    }
}

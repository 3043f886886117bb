/*
 * Reads typed attribute values from XML nodes found by an XPath relative to a starting node.
 * GetAttributeValueDefault finds the node through GetNode and returns the raw attribute text, or
 * null when the node or attribute is absent. ConvertToType then turns that text into T through the
 * ValueConverter method chosen for T. The required variant throws InvalidXmlException instead of
 * using a default, and every failure message is built from StringManager.GetLogString, the
 * reversed path from PreparePath and the node's XML indented by IndentXml, so StringManager.Init
 * must have run before any error is reported.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using WorkflowForms.Exceptions;

namespace Common
{
    public static class BaseXmlParser
    {
        /// <summary>
        /// Получить значение атрибута, возвращает defaultValue если тэг не найден, либо в случае отсутствия атрибута в найденном тэге
        /// </summary>
        public static T GetAttributeValue<T>(XmlNode node, string path, string attribute, T defaultValue)
        {
            // Null is passed as the default so that an absent attribute can be told apart from one
            // that is present; an empty attribute is not null and still goes through conversion.
            var res = GetAttributeValueDefault(node, path, attribute, null);
            // The cast through dynamic turns the object returned by ConvertToType into T at run
            // time.
            if (res != null)
                return (T)(dynamic)ConvertToType<T>(node, path, attribute, res);
            // Reached only when the node or the attribute is missing; a present value that fails
            // to convert throws rather than falling back here.
            return defaultValue;
        }

        /// <summary>
        /// Получить значение обязательного атрибута, вызывает исключение если тэг не найден, либо не заполнен атрибут в найденном тэге
        /// </summary>
        public static T GetRequiredAttributeValue<T>(XmlNode node, string path, string attribute, string? additionalMessage)
        {
            return RequiredAttributeValue<T>(node, path, attribute, additionalMessage);
        }

        /// <summary>
        /// Получить значение обязательного атрибута, вызывает исключение если тэг не найден, либо атрибут в найденном тэге не заполнен
        /// </summary>
        public static T GetRequiredAttributeValue<T>(XmlNode node, string path, string attribute)
        {
            // A null additional message means nothing extra is added to the exception text.
            return RequiredAttributeValue<T>(node, path, attribute, null);
        }

        /// <summary>
        /// Any parse or write failure yields an empty string, so error messages that embed the
        /// result are still built when the XML cannot be reformatted.
        /// </summary>
        public static string IndentXml(string xml)
        {
            var stream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(stream, Encoding.Unicode);
            var xmlDocument = new XmlDocument();

            try
            {
                xmlDocument.LoadXml(xml);
                xmlWriter.Formatting = Formatting.Indented;
                xmlDocument.WriteContentTo(xmlWriter);
                // Flush moves buffered output into the stream before it is read back.
                xmlWriter.Flush();
                // Rewinding is required because the writer leaves the position at the end, and
                // reading from there would return nothing.
                stream.Seek(0, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null or empty path means the node itself; otherwise SelectSingleNode returns the first
        /// match or null, which callers handle.
        /// </summary>
        public static XmlNode GetNode(XmlNode node, string path)
        {
            if (!string.IsNullOrEmpty(path))
                return node.SelectSingleNode(path);

            return node;
        }

        /// <summary>
        /// Turns an XPath into readable text by reversing its segments joined with the localized
        /// "in_field" text, and writes the result back to the caller's variable. Example: "a/b/c"
        /// splits into three parts, becomes "c", then "c"+in+"b", then "c"+in+"b"+in+"a". An empty
        /// path becomes the node's name.
        /// </summary>
        public static string PreparePath(XmlNode node, ref string path)
        {
            var inField = StringManager.GetLogString("in_field");

            if (string.IsNullOrEmpty(path))
                path = node.Name;

            if (path.Contains('/'))
            {
                var pathParts = path.Split('/');
                path = pathParts.Last();
                for (int j = pathParts.Length - 2; j >= 0; --j)
                    path += inField + pathParts[j];
            }

            return path;
        }

        #region Privates

        private static T RequiredAttributeValue<T>(XmlNode node, string path, string attribute, string? additionalMessage)
        {
            var res = GetAttributeValueDefault(node, path, attribute, null);
            if (res != null)
                return (dynamic)ConvertToType<T>(node, path, attribute, res);
                
            // The path is rewritten only on this failure branch, for use in the message.
            PreparePath(node, ref path);

            if (additionalMessage is null) additionalMessage = string.Empty;
            // The XML shown is that of the starting node, not the searched node, and the
            // additional message is joined directly to it.
            throw new InvalidXmlException(
                string.Format(StringManager.GetLogString("attribute_not_set"), attribute, path) + Environment.NewLine + additionalMessage + IndentXml(node.OuterXml));
        }

        /// <summary>
        /// Returns defaultValue when the node is not found or lacks the attribute.
        /// </summary>
        private static string? GetAttributeValueDefault(XmlNode node, string path, string attribute, string? defaultValue)
        {
            var foundNode = GetNode(node, path);
            if (foundNode?.Attributes[attribute] != null)
                return foundNode.Attributes[attribute].Value;
            return defaultValue;
        }

        private static object ConvertToType<T>(XmlNode node, string path, string attribute, string value)
        {
            object res;

            try
            {
                // Nullable and plain forms share one converter; a nullable enum is parsed by its
                // underlying enum type. Any other T, and any converter error, ends in
                // InvalidXmlException carrying the inner exception text.
                if (typeof(T).IsEnum)
                    res = WorkflowForms.ValueConverter.GetEnumValue<T>(value);
                else if (Nullable.GetUnderlyingType(typeof(T))?.IsEnum == true)
                    res = Enum.Parse(Nullable.GetUnderlyingType(typeof(T)), value, true);
                else if (typeof(T) == typeof(string))
                    res = WorkflowForms.ValueConverter.GetStringValue(value);
                else if (typeof(T) == typeof(int) || typeof(T) == typeof(int?))
                    res = WorkflowForms.ValueConverter.GetIntValue(value);
                else if (typeof(T) == typeof(bool) || typeof(T) == typeof(bool?))
                    res = WorkflowForms.ValueConverter.GetBoolValue(value);
                else if (typeof(T) == typeof(decimal) || typeof(T) == typeof(decimal?))
                    res = WorkflowForms.ValueConverter.GetDecimalValue(value);
                else if (typeof(T) == typeof(double) || typeof(T) == typeof(double?))
                    res = WorkflowForms.ValueConverter.GetDoubleValue(value);
                else if (typeof(T) == typeof(DateTime) || typeof(T) == typeof(DateTime?))
                    res = WorkflowForms.ValueConverter.GetDateTimeValue(value);
                else
                    throw new Exception(string.Format(StringManager.GetLogString("unknown_type"), typeof(T).Name));
            }
            catch (Exception e)
            {
                PreparePath(node, ref path);
                // Every failure is wrapped here, including the unknown-type exception, and
                // e.ToString() adds the inner message with its stack trace.
                throw new InvalidXmlException(string.Format(StringManager.GetLogString("attribute_init_error"), attribute, path)
                    + Environment.NewLine + IndentXml(node.OuterXml) + Environment.NewLine + e.ToString());
            }

            return res;
        }

        #endregion
    }
}

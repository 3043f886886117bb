using System;

namespace WorkflowForms.Exceptions
{
    /// <summary>
    /// Ошибка в XML описании формы или настройки. Сообщение обычно содержит текст узла с отступами (Logger.IndentXml).
    /// </summary>
    public class InvalidXmlException : Exception
    {
        public InvalidXmlException(string message) : base(message)
        {
        }

        public InvalidXmlException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}

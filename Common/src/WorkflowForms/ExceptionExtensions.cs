/*
 * Formats an exception chain as text by recursing into InnerException, so the innermost appears
 * first; each level adds a blank line and "Type: Message" (just the type when the message is
 * empty), and only the innermost appends its stack trace.
 */
using System;

namespace WorkflowForms
{
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Выводит сообщение об ошибке
		/// </summary>
		/// <param name="exception">Ошибка</param>
		/// <returns>Сообщение об ошибке</returns>
		public static string ToPrettyString(this Exception exception)
		{
			string message = exception.Message;
			string type = exception.GetType().ToString();
			string result = string.Empty;
			if (exception.InnerException != null)
				result += exception.InnerException.ToPrettyString() + Environment.NewLine;
			result += Environment.NewLine;
			result += message != null && message.Length > 0 ? type + ": " + message : type;
			if (exception.InnerException == null && exception.StackTrace != null)
				result += Environment.NewLine + exception.StackTrace;
			return result;
		}
	}
}

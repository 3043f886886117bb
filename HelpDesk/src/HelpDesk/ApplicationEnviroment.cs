/*
 * Holds process-wide settable values, a support id and a string-to-string user map, as static
 * properties.
 */
using System.Collections.Generic;

namespace HelpDesk
{
	public static class ApplicationEnviroment
	{
		public static string SupportId { get; set; }
		public static Dictionary<string, string> UsersInfos { get; set; }
	}
}

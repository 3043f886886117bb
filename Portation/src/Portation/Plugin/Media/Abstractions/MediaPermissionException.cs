using System;

namespace Portation.Plugin.Media.Abstractions
{
	/// <summary>
	/// Thrown when a required permission for media access cannot be retrieved.
	/// </summary>
	public class MediaPermissionException : Exception
	{
		public string[] Permissions { get; }

		public MediaPermissionException(params string[] permissions) 
		{
			this.Permissions = permissions;
		}

		/// <summary>
		/// Built on each read. With no permissions it begins with " permission(s)"; an explicit
		/// null array makes string.Join throw ArgumentNullException.
		/// </summary>
		public override string Message => string.Join(", ", this.Permissions) + " permission(s) are required.";
	}
}

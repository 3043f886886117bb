using System;
using System.Runtime.Serialization;

namespace Portation.Plugin.Media.Abstractions
{
	/// <summary>
	/// An exception thrown if a path cannot be resolved into a valid media file.
	/// </summary>
	public class MediaFileNotFoundException : Exception
	{
		/// <summary>
		/// Initializes the exception with the specified path.
		/// </summary>
		/// <param name="path">Path.</param>
		public MediaFileNotFoundException(string path) : base($"Unable to locate media file at {path}")
		{
			// The path is embedded in the message as given; a null path leaves the message ending
			// after "at".
			this.Path = path;
		}

		/// <summary>
		/// Initializes the exception with the specified path and inner exception.
		/// </summary>
		/// <param name="path">Path.</param>
		public MediaFileNotFoundException(string path, Exception innerException) : base($"Unable to locate media file at {path}", innerException)
		{
			this.Path = path;
		}

        /// <summary>
        /// Gets the path that cannot be resolved.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; private set; }

		/// <summary>
		/// Leaves Path null and uses the base default message.
		/// </summary>
		public MediaFileNotFoundException() {}

		/// <summary>
		/// Nothing is read from serializationInfo, so Path is null after this constructor.
		/// </summary>
		protected MediaFileNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext) {}
	}
}

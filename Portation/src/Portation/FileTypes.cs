using System;

namespace Portation
{
	/// <summary>
	/// File kinds named in a file dialog filter ("Image|Pdf"); the platform's IFileType turns them
	/// into its own type names. All (no flag) places no limit.
	/// </summary>
	[Flags]
	public enum FileTypes
	{
		All = 0,
		Image = 1,
		Video = 2,
		Audio = 4,
		Text = 8,
		Pdf = 16,
		Document = 32,
		Spreadsheet = 64,
		Presentation = 128,
		Archive = 256
	}
}

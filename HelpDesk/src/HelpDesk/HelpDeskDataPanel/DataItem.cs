/*
 * Holds one panel entry and derives display values: a general date-time string, a trimmed excerpt
 * of up to 300 characters, and whether an author title is set.
 */
using System;

namespace HelpDesk.HelpDeskDataPanel
{
	class DataItem
	{
		public string Id { get; set; }

		private DateTime visibleDate;
		/// <summary>
		/// The setter casts the value to DateTime, so any other type throws. The getter formats
		/// with "g", giving a short date plus short time in the current culture.
		/// </summary>
		public object VisibleDate { get { return this.visibleDate.ToString("g"); } set { this.visibleDate = (DateTime)value; } }

		public bool IsUnread { get; set; }
		public bool IsFinished { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }
		public string DescriptionShort { get { string description = this.Description.Trim(); return description.Length > 300 ? description.Substring(0, 300) : description; } }

		public string AuthorTitle { get; set; }
		public bool HasAuthorTitle { get { return !String.IsNullOrEmpty(this.AuthorTitle); } }

		public string StatusTitle { get; set; }

		public DataItem()
		{
		}
	}
}

/*
 * Caches per-form user settings, such as table columns, filters and sort order, in a lazily
 * created singleton backed by the engine client. Loading replaces the cached list and clears the
 * set of changed forms. Updating creates or edits a form's entry and marks it as changed. Saving
 * sends a marked form to the service and unmarks it, so a form is only sent after an update since
 * the last load or save.
 */
using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using System.Collections.Generic;
using Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using Portation;

namespace WorkflowForms
{
	public sealed class UserFormInfoData
	{
		public static UserFormInfoData Instance
		{
			get
			{
				return Nested.Instance;
			}
		}

		#region Private Members
		private List<UserFormInfo> formInfoList = new List<UserFormInfo>();
		private HashSet<UserFormInfo> changedFormInfoList;

		private UserFormInfoData()
		{
			formInfoList = new List<UserFormInfo>();
			changedFormInfoList = new HashSet<UserFormInfo>();
		}
		#endregion

		#region Public Methods
		public async Task LoadUserFormData()
		{
			try
			{
				var formInfo = await EngineConnection.Client.GetTableUserFormInfo();
				// A null reply keeps the previous list, but the changed set is still cleared, so
				// pending edits will no longer be saved.
				if (formInfo != null)
					formInfoList = formInfo.Forms;
				changedFormInfoList.Clear();
			}
			catch (Exception ex)
			{
				Logger.Write(new LogEntry { Message = StringManager.GetLogString("get_form_settings_error") + ex.ToPrettyString(), Severity = System.Diagnostics.EventLogEntryType.Error });
			}
		}

		public void UpdateUserFormData(string formName)
		{
			UpdateUserFormData(formName, null, null, null, null);
		}

		public void UpdateUserFormData(string formName, string tableName, List<UserColumnInfo> columnsInfo, string filterInfo, string sortInfo)
		{
			var formInfo = formInfoList.FirstOrDefault(form => form.Name == formName);
			if (formInfo == null)
			{
				formInfo = new UserFormInfo { Name = formName };
				formInfoList.Add(formInfo);
			}
			changedFormInfoList.Add(formInfo);
			// A null table name only makes sure the form exists and marks it changed, which is all
			// the one-argument overload needs.
			if (tableName == null)
				return;
			if (formInfo.TablesInfo != null)
			{
				var tableInfo = formInfo.TablesInfo.FirstOrDefault(table => table.Name == tableName);
				if (tableInfo != null)
				{
					tableInfo.ColumnsInfo = columnsInfo;
					tableInfo.FilterInfo = filterInfo;
					tableInfo.SortInfo = sortInfo;
				}
				else
				{
					// The existing tables are copied into a new list, the new table is appended,
					// and the list is assigned back.
					var tablesInfo = formInfo.TablesInfo.ToList();
					tablesInfo.Add(new UserTableInfo { Name = tableName, ColumnsInfo = columnsInfo, FilterInfo = filterInfo, SortInfo = sortInfo });
					formInfo.TablesInfo = tablesInfo;
				}
			}
			else
				formInfo.TablesInfo = new List<UserTableInfo> { new UserTableInfo { Name = tableName, ColumnsInfo = columnsInfo, FilterInfo = filterInfo, SortInfo = sortInfo } };
		}

		public void SaveUserFormData(string formName)
		{
			try
			{
				var formInfo = formInfoList.FirstOrDefault(form => form.Name == formName);
				if (formInfo != null && changedFormInfoList.Contains(formInfo))
				{
					EngineConnection.Run(service => service.SetTableUserFormInfo(formInfo));
					// If Run throws, this line is skipped, so the form stays marked and a later
					// save will retry it.
					changedFormInfoList.Remove(formInfo);
				}
			}
			catch (Exception ex)
			{
				Logger.Write(new LogEntry { Message = StringManager.GetLogString("save_form_settings_error") + ex.ToPrettyString(), Severity = System.Diagnostics.EventLogEntryType.Error });
			}
		}

		public UserFormInfo GetUserFormInfo(string formName)
		{
			// Returns null when no form has that name.
			return formInfoList.Find((form) => form.Name == formName);
		}
		#endregion

		/// <summary>
		/// The nested class's static constructor makes the singleton get created on the first
		/// access to Instance.
		/// </summary>
		private class Nested
		{
			static Nested() { }

			internal static readonly UserFormInfoData Instance = new UserFormInfoData();
		}
	}
}

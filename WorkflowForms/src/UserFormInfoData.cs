using FormObjects.WorkflowEngineClientFiles.RequestFiles;
using System.Collections.Generic;
using Common;
using System;
using System.Linq;
using System.Threading.Tasks;
using Portation;

namespace WorkflowForms
{
	/// <summary>
	/// Process-wide store of per-form screen settings; the server copy is replaced on load and a
	/// form is sent back only while it is marked changed.
	/// </summary>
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
		/// <summary>
		/// On failure the error is logged and the current list and change marks are kept.
		/// </summary>
		public async Task LoadUserFormData()
		{
			try
			{
				var FormInfo = await EngineConnection.Client.GetTableUserFormInfo();
				// A null reply keeps the current list but still clears the change marks.
				if (FormInfo != null)
					formInfoList = FormInfo.Forms;
				changedFormInfoList.Clear();
			}
			catch (Exception ex)
			{
				Logger.Write(new LogEntry { Message = StringManager.GetLogString("get_form_settings_error") + ex.ToPrettyString(), Severity = System.Diagnostics.EventLogEntryType.Error });
			}
		}

		/// <summary>
		/// Marks the form as changed, creating an empty entry if needed, without touching any
		/// table.
		/// </summary>
		public void UpdateUserFormData(string formName)
		{
			UpdateUserFormData(formName, null, null, null, null);
		}

		public void UpdateUserFormData(string formName, string tableName, List<UserColumnInfo> columnsInfo, string filterInfo, string sortInfo)
		{
			var FormInfo = formInfoList.FirstOrDefault(form => form.Name == formName);
			if (FormInfo == null)
			{
				FormInfo = new UserFormInfo { Name = formName };
				formInfoList.Add(FormInfo);
			}
			// The form is marked changed before the table step, so even a call with no table name
			// leads to a save.
			changedFormInfoList.Add(FormInfo);
			if (tableName == null)
				return;
			// Existing table settings are overwritten whole, so null arguments clear columns,
			// filter and sort.
			if (FormInfo.TablesInfo != null)
			{
				var TableInfo = FormInfo.TablesInfo.FirstOrDefault(table => table.Name == tableName);
				if (TableInfo != null)
				{
					TableInfo.ColumnsInfo = columnsInfo;
					TableInfo.FilterInfo = filterInfo;
					TableInfo.SortInfo = sortInfo;
				}
				else
				{
					// TablesInfo is copied to a list before adding.
					var List = FormInfo.TablesInfo.ToList();
					List.Add(new UserTableInfo { Name = tableName, ColumnsInfo = columnsInfo, FilterInfo = filterInfo, SortInfo = sortInfo });
					FormInfo.TablesInfo = List;
				}
			}
			else
				FormInfo.TablesInfo = new List<UserTableInfo> { new UserTableInfo { Name = tableName, ColumnsInfo = columnsInfo, FilterInfo = filterInfo, SortInfo = sortInfo } };
		}

		public void SaveUserFormData(string formName)
		{
			try
			{
				var FormInfo = formInfoList.FirstOrDefault(form => form.Name == formName);
				// Unchanged or unknown forms are skipped, so repeated saves send nothing.
				if (FormInfo != null && changedFormInfoList.Contains(FormInfo))
				{
					EngineConnection.Run(service => service.SetTableUserFormInfo(FormInfo));
					// The mark is dropped right after the send is queued, whether or not the
					// server accepts it.
					changedFormInfoList.Remove(FormInfo);
				}
			}
			catch (Exception ex)
			{
				Logger.Write(new LogEntry { Message = StringManager.GetLogString("save_form_settings_error") + ex.ToPrettyString(), Severity = System.Diagnostics.EventLogEntryType.Error });
			}
		}

		public UserFormInfo GetUserFormInfo(string formName)
		{
			return formInfoList.Find((form) => form.Name == formName);
		}
		#endregion

		/// <summary>
		/// The nested class makes the single instance be built only when first used.
		/// </summary>
		private class Nested
		{
			static Nested() { }

			internal static readonly UserFormInfoData Instance = new UserFormInfoData();
		}
	}
}

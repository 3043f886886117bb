/*
 * Declares the operations a workflow form initializer offers: setup from a parameter dictionary,
 * full initialization, diagnostics given a load time, locale reload and teardown. For each element
 * kind (controls, conditions, data connections, commands, context menus, parameters) it pairs a
 * TryLoad method taking a name with an Initialize method taking the element and its name.
 */
using System.Collections.Generic;
using WorkflowForms.Conditions;
using WorkflowForms.Controls;

namespace WorkflowForms {
	interface IWorkflowFormInitializer {
		void BasicInitialize(Dictionary<string, object> parameters);
		void Initialize();
		void CollectDiagnostics(double timeLoad);
		void ReloadLocale();
		void Deinitialize();

		IControl TryLoadControl(string name);
		void InitializeControl(IControl control, string name);

		ICondition TryLoadCondition(string name);
		void InitializeCondition(ICondition condition, string name);

		IDataConnection TryLoadInitializedDataConnection(string name);
		void InitializeDataConnection(IDataConnection dataConnection, string dataConnectionName);

		ICommand TryLoadCommand(string name);
		void InitializeCommand(ICommand command, string name);

		ContextMenus.Abstract.IContextMenu TryLoadContextMenu(string name);
		void InitializeContextMenu(ContextMenus.Abstract.IContextMenu contextMenu, string name);

		IParameter TryLoadParameter(string name);
		void InitializeParameter(IParameter parameter, string name);

		/// <summary>
		/// Unlike the other loaders, this one returns a list and has no matching Initialize method.
		/// </summary>
		List<IAccessPointDataConnection> TryLoadAccessPointDataConnectionList(string name);
	}
}

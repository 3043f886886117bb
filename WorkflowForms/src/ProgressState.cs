/*
 * Enumerates four progress stages: preparing, checking, updating and binary checking.
 */
namespace WorkflowForms {
	public enum ProgressState {
		Preparing,
		Checking,
		Updating,
		BinaryChecking
	}
}

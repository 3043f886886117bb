using System;

namespace Portation
{
	/// <summary>
	/// Input view whose cursor the platform renderer exposes: it reads CursorPosition and assigns
	/// SetCursorPosition (position, selection length).
	/// </summary>
	public interface ICustomInputView
	{
		int CursorPosition { get; }
		Action<int, int> SetCursorPosition { get; set; }
		bool HasMask { get; set; }
	}
}

namespace Portation
{
	/// <summary>
	/// Camera flash modes; the names are stored in preferences.
	/// </summary>
	public enum FlashMode
	{
		Off,
		On,
		Auto,
		Torch
	}
}

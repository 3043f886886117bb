namespace Portation
{
	/// <summary>
	/// Which camera the camera view uses.
	/// </summary>
	public enum CameraOptions
	{
		Rear,
		Front
	}
}

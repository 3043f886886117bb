namespace Portation
{
	/// <summary>
	/// Marks the custom views that carry a Portation.Font with its text decorations.
	/// </summary>
	public interface ICustomView
	{
	}
}

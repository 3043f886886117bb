namespace Portation.Plugin.Media.Abstractions
{
    /// <summary>
    /// Size of a picked or taken photo; Custom uses CustomPhotoSize as a percentage.
    /// </summary>
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }
}

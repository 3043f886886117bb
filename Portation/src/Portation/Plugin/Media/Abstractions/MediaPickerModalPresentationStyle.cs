namespace Portation.Plugin.Media.Abstractions
{
    /// <summary>
    /// How the iOS picker is presented.
    /// </summary>
    public enum MediaPickerModalPresentationStyle
    {
        FullScreen,
        OverFullScreen
    }
}

namespace Portation.Plugin.Media.Abstractions
{
    /// <summary>
    /// Bar style of the iOS multi-picker.
    /// </summary>
    public enum MultiPickerBarStyle
    {
        Default,
        Black,
        BlackOpaque,
        BlackTranslucent
    }
}

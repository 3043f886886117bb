/*
 * Video quality levels, ordered Low, Medium, High by value.
 */
namespace Portation.Plugin.Media.Abstractions
{
    public enum VideoQuality
    {
        Low,
        Medium,
        High
    }
}

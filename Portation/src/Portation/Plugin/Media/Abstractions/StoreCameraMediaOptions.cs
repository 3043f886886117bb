namespace Portation.Plugin.Media.Abstractions
{
    /// <summary>
    /// Options for a capture from the camera; the video options add length and quality.
    /// </summary>
    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public StoreCameraMediaOptions()
        {
        }
    }
}

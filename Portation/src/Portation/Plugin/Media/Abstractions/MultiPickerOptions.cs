/*
 * Settings for picking several images at once: a cap of ten images by default, a bar style, an
 * overlay path, and the titles shown in the picker screens.
 */
namespace Portation.Plugin.Media.Abstractions {
    public class MultiPickerOptions {
        public int MaximumImagesCount { get; set; } = 10;
        public MultiPickerBarStyle BarStyle { get; set; }
        public string PathToOverlay { get; set; }
        public string AlbumSelectTitle { get; set; }
        public string PhotoSelectTitle { get; set; }
        public string BackButtonTitle { get; set; }
        public string DoneButtonTitle { get; set; }
        public string LoadingTitle { get; set; }
    }
}

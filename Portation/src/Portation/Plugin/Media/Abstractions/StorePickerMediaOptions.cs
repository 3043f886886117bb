/*
 * Store-media options with a flag for selecting several items, off by default.
 */
namespace Portation.Plugin.Media.Abstractions {
    public class StorePickerMediaOptions : StoreMediaOptions {
        public bool MultiPicker { get; set; } = false;
    }
}

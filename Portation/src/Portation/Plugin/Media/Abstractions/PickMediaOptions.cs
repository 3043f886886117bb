/*
 * Options for picking one photo, with size and quality setters that clamp out-of-range values
 * instead of rejecting them.
 */
namespace Portation.Plugin.Media.Abstractions {
    public class PickMediaOptions {
        public int? MaxWidthHeight { get; set; } = null;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        private int customPhotoSize = 100;
        /// <summary>
        /// Clamped to 1–100 and starts at 100; for example, 150 becomes 100 and 0 becomes 1.
        /// </summary>
        public int CustomPhotoSize {
            get => customPhotoSize;
            set {
                if (value > 100)
                {
                    customPhotoSize = 100;
                }
                else if (value < 1)
                {
                    customPhotoSize = 1;
                }
                else
                {
                    customPhotoSize = value;
                }
            }
        }
        private int quality = 100;
        /// <summary>
        /// Clamped to 0–100, so unlike CustomPhotoSize it allows 0; -5 becomes 0. It starts at 100.
        /// </summary>
        public int CompressionQuality {
            get => quality;
            set {
                if (value > 100) {
                    quality = 100;
                } else if (value < 0) {
                    quality = 0;
                } else {
                    quality = value;
                }
            }
        }
        /// <summary>
        /// Rotation and metadata saving are both on by default.
        /// </summary>
        private bool rotateImage = true;
        public bool RotateImage {
            get => rotateImage;
            set {
                rotateImage = value;
            }
        }
        private bool saveMetaData = true;
        public bool SaveMetaData {
            get => saveMetaData;
            set {
                saveMetaData = value;
            }
        }
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }
}

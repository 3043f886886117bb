/*
 * Wraps a Portation CameraView. Taking or cancelling a photo updates PhotoSource, which raises
 * PhotoChanged, and the view's orientation changes are re-raised with this control as sender. The
 * flash mode is stored in Preferences by name so that SetFlashMode can restore it later.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class Camera : Control
    {
        public override View View => cameraView;

        private const string FLASH_MODE = "FlashMode";

        private Portation.CameraView cameraView = new Portation.CameraView();

        private Portation.FlashMode flashMode;
        private string photoSource;

        public event EventHandler PhotoChanged;
        public event EventHandler CameraOrientationChanged;

        public Camera()
        {
            cameraView.CameraOrientationChanged += CameraViewCameraOrientationChanged;
        }
        private void CameraViewCameraOrientationChanged(object sender, EventArgs e)
        {
            CameraOrientationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// PhotoSource is set only when the view's task completes, so PhotoChanged fires after the
        /// await.
        /// </summary>
        public async Task TakePhoto()
        {
            PhotoSource = await cameraView.TakePhoto();
        }
        /// <summary>
        /// Clears the photo path, which raises PhotoChanged, before calling the view's
        /// UpdateRepeating.
        /// </summary>
        public void CancelPhoto()
        {
            PhotoSource = string.Empty;
            cameraView.UpdateRepeating();
        }

        public string PhotoSource
        {
            get => photoSource;
            private set
            {
                photoSource = value;
                PhotoChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public string CameraOrientation => Enum.GetName(typeof(Portation.Customs.DeviceOrientation), cameraView.CameraOrientation);

        public Portation.FlashMode FlashMode 
        {
            get => flashMode;
            set
            {
                // The mode's name is saved to Preferences before the field and the view are
                // updated.
                Preferences.Set(FLASH_MODE, Enum.GetName(typeof(Portation.FlashMode), value));
                flashMode = value;
                cameraView.SetFlashMode(Enum.GetName(typeof(Portation.FlashMode), value));
            }
        }
        /// <summary>
        /// Restores the saved mode, or Off when none is stored, and writes it back through the
        /// setter. Enum.Parse throws if the stored name is not a FlashMode.
        /// </summary>
        public void SetFlashMode() => FlashMode = (Portation.FlashMode)Enum.Parse(typeof(Portation.FlashMode), Preferences.Get(FLASH_MODE, Enum.GetName(typeof(Portation.FlashMode), Portation.FlashMode.Off)));

        public int CompressionQuality 
        { 
            get => cameraView.CompressionQuality;
            // Values below 1 are raised to 1, so 0 or -5 become 1; larger values pass through
            // unchanged.
            set => cameraView.CompressionQuality = Math.Max(value, 1);
        }
    }
}

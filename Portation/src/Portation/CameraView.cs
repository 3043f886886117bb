/*
 * Cross-platform camera view whose photo capture, repeat update and flash setting are delegates
 * assigned elsewhere. It adds a bindable front or rear camera choice and tracks device rotation,
 * raising CameraOrientationChanged when the orientation changes.
 */
using System;
using System.Threading.Tasks;
using Portation.Customs;
using Xamarin.Forms;

namespace Portation
{
    public class CameraView : View
    {
		/// <summary>
		/// Bindable, so the camera choice can be data-bound; it defaults to CameraOptions.Rear.
		/// </summary>
		public static readonly BindableProperty CameraProperty =
			BindableProperty.Create(nameof(Camera), typeof(CameraOptions), typeof(CameraView), CameraOptions.Rear);

		public string InternalFlashMode { get; private set; }
		public int CompressionQuality { get; set; } = 100;

		public CameraView()
		{
			// The default delegate only records the requested mode; if SetFlashMode is reassigned,
			// InternalFlashMode is no longer updated through it.
			SetFlashMode = flashMode => InternalFlashMode = flashMode;
		}

		public CameraOptions Camera
		{
			get => (CameraOptions)GetValue(CameraProperty);
			set => SetValue(CameraProperty, value);
		}

		public Func<Task<string>> TakePhoto { get; set; }

		public Action UpdateRepeating { get; set; }

		public Action<string> SetFlashMode { get; set; }

		public DeviceOrientation CameraOrientation { get; private set; }
		/// <summary>
		/// Maps a rotation in degrees to an orientation, so -90 gives LandscapeLeft; any other
		/// value, such as 270, falls back to Portrait.
		/// </summary>
		public void OnCameraOrientationChanged(int rotation)
		{
			DeviceOrientation deviceOrientation;
			switch (rotation)
			{
				case 0:
					deviceOrientation = DeviceOrientation.Portrait;
					break;
				case -90:
					deviceOrientation = DeviceOrientation.LandscapeLeft;
					break;
				case 90:
					deviceOrientation = DeviceOrientation.LandscapeRight;
					break;
				case 180:
					deviceOrientation = DeviceOrientation.PortraitUpsideDown;
					break;
				default: deviceOrientation = DeviceOrientation.Portrait; break;
			}

			// Raises the event only on a real change, so two 90 readings in a row fire it once.
			if(deviceOrientation != this.CameraOrientation)
			{
				this.CameraOrientation = deviceOrientation;
				CameraOrientationChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler CameraOrientationChanged;

	}
}

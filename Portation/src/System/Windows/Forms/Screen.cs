using Xamarin.Forms;

namespace System.Windows.Forms
{
    public class Screen
    {
        /// <summary>
        /// Builds a new Screen on each read, sized from the device's scaled screen size with its
        /// origin at zero.
        /// </summary>
        public static Screen PrimaryScreen =>
            new Screen { Primary = true, Bounds = new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, Device.Info.ScaledScreenSize.Height) };

        /// <summary>
        /// Вызывается только в showDialog
        /// </summary>
        public static Screen[] AllScreens =>
            new Screen[] { new Screen { Primary = true, Bounds = new Rectangle(0, 0, Device.Info.ScaledScreenSize.Width, Device.Info.ScaledScreenSize.Height) } };

        /// <summary>
        /// Определяеет только в showDialog
        /// </summary>
        public Rectangle WorkingArea => new Rectangle();

        /// <summary>
        /// только System.Windows.Forms.Screen.PrimaryScreen
        /// </summary>
        public bool Primary { get; private set; }

        /// <summary>
        /// Вызывается только в showDialog или windows.form
        /// </summary>
        public string DeviceName => string.Empty;

        /// <summary>
        /// Вызывается только в showDialog или windows.form
        /// </summary>
        public Rectangle Bounds { get; private set; }

        /// <summary>
        ///  Вызывается только в showDialog или windows.form
        /// </summary>
        public int BitsPerPixel => 16;
    }
}

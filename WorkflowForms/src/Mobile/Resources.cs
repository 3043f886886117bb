using Xamarin.Forms;

namespace WorkflowForms.Mobile
{
    /// <summary>
    /// The pages' icons, embedded in this assembly as WorkflowForms.Mobile.Images.*.png.
    /// AssemblyKeeper.GetPicture reads them by property name.
    /// </summary>
    public static class Resources
    {
        public static ImageSource FolderIcon { get; } = FromImages("folder.png");

        public static ImageSource SaveIcon { get; } = FromImages("save.png");

        public static ImageSource BackIcon { get; } = FromImages("back.png");

        public static ImageSource SettingsIcon { get; } = FromImages("settings.png");

        private static ImageSource FromImages(string fileName)
        {
            return ImageSource.FromResource("WorkflowForms.Mobile.Images." + fileName, typeof(Resources).Assembly);
        }
    }
}

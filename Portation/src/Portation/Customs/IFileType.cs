namespace Portation.Customs {
    /// <summary>
    /// Turns file kinds into the platform's file type names (MIME types on Android); registered
    /// with the DependencyService.
    /// </summary>
    public interface IFileType {
        string[] GetFileTypes(FileTypes fileTypes);
    }
}

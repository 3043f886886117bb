using System.Threading.Tasks;

namespace Portation.Customs {
    /// <summary>
    /// Saves a picture into the device's photo album and returns the saved file's path;
    /// registered with the DependencyService.
    /// </summary>
    public interface IPhotoLibrary {
        Task<string> SavePhotoToAlbumAsync(byte[] data, string fileName);
    }
}

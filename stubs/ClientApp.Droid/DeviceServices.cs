// Stand-in for the Android head's DependencyService services: version, orientation, toasts, the photo album and file types, done with the console and the file system.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Portation;
using Portation.Customs;
using Xamarin.Forms;

namespace ClientApp.Droid
{
    static class DeviceServices
    {
        public static void Register(ConsoleScreen screen)
        {
            DependencyService.RegisterSingleton<IAppTools>(new AppTools(screen));
            DependencyService.RegisterSingleton<ITooltiper>(new Tooltiper(screen));
            DependencyService.RegisterSingleton<IPhotoLibrary>(new PhotoLibrary());
            DependencyService.RegisterSingleton<IFileType>(new FileType());
        }
    }

    class AppTools : IAppTools
    {
        private readonly ConsoleScreen screen;

        public AppTools(ConsoleScreen screen) => this.screen = screen;

        public string GetVersionNumber() => typeof(AppTools).Assembly.GetName().Version.ToString();

        // The console shows the orientation the page asks for in its header.
        public void SetOrienatiton(DeviceOrientation deviceOrientation) => screen.Orientation = deviceOrientation;
    }

    class Tooltiper : ITooltiper
    {
        private readonly ConsoleScreen screen;

        public Tooltiper(ConsoleScreen screen) => this.screen = screen;

        // Android's toast lengths: 3.5 s long, 2 s short.
        public void Show(string message, bool isLongDuration) => screen.ShowToast(message, TimeSpan.FromSeconds(isLongDuration ? 3.5 : 2));
    }

    /// <summary>
    /// The album is the user's pictures folder; a name already taken gets a number.
    /// </summary>
    class PhotoLibrary : IPhotoLibrary
    {
        public async Task<string> SavePhotoToAlbumAsync(byte[] data, string fileName)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
            string path = Path.Combine(folder, fileName);
            for (int i = 1; File.Exists(path); i++)
                path = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(fileName)} ({i}){Path.GetExtension(fileName)}");
            await File.WriteAllBytesAsync(path, data);
            return path;
        }
    }

    /// <summary>
    /// File kinds as MIME types, as Android's picker takes them; All is any type.
    /// </summary>
    class FileType : IFileType
    {
        private static readonly Dictionary<FileTypes, string[]> mimeTypes = new Dictionary<FileTypes, string[]>
        {
            { FileTypes.Image, new[] { "image/*" } },
            { FileTypes.Video, new[] { "video/*" } },
            { FileTypes.Audio, new[] { "audio/*" } },
            { FileTypes.Text, new[] { "text/*" } },
            { FileTypes.Pdf, new[] { "application/pdf" } },
            { FileTypes.Document, new[] { "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.oasis.opendocument.text" } },
            { FileTypes.Spreadsheet, new[] { "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "application/vnd.oasis.opendocument.spreadsheet" } },
            { FileTypes.Presentation, new[] { "application/vnd.ms-powerpoint", "application/vnd.openxmlformats-officedocument.presentationml.presentation", "application/vnd.oasis.opendocument.presentation" } },
            { FileTypes.Archive, new[] { "application/zip", "application/x-7z-compressed", "application/x-rar-compressed" } }
        };

        public string[] GetFileTypes(FileTypes fileTypes)
        {
            if (fileTypes == FileTypes.All)
                return new[] { "*/*" };
            return mimeTypes.Where(kind => fileTypes.HasFlag(kind.Key)).SelectMany(kind => kind.Value).ToArray();
        }
    }
}

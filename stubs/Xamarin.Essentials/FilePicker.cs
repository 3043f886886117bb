// Stand-in for the device half of Xamarin.Essentials (the package ships only a reference build off a device): the file picker, answered by the host through FilePicker.Choose.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        /// <summary>
        /// Set by the host: asks the user for files (the options and whether several may be
        /// taken) and returns their paths, or null or none when the user cancels. Unset, every
        /// pick is cancelled.
        /// </summary>
        public static Func<PickOptions, bool, Task<IEnumerable<string>>> Choose { get; set; }

        public static async Task<FileResult> PickAsync(PickOptions options = null)
        {
            return (await PickFilesAsync(options, false))?.FirstOrDefault();
        }

        public static Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            return PickFilesAsync(options, true);
        }

        private static async Task<IEnumerable<FileResult>> PickFilesAsync(PickOptions options, bool allowMultiple)
        {
            var paths = Choose == null ? null : await Choose(options ?? PickOptions.Default, allowMultiple);
            var results = paths?.Where(path => !string.IsNullOrEmpty(path)).Select(path => new FileResult(path)).ToList();
            return results == null || results.Count == 0 ? null : results;
        }
    }

    public class PickOptions
    {
        public static PickOptions Default => new PickOptions();

        public string PickerTitle { get; set; }

        public FilePickerFileType FileTypes { get; set; }
    }

    /// <summary>
    /// File type names per platform; Value gives those of the platform the program runs on.
    /// </summary>
    public class FilePickerFileType
    {
        private readonly IDictionary<DevicePlatform, IEnumerable<string>> fileTypes;

        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
            this.fileTypes = fileTypes;
        }

        public IEnumerable<string> Value => GetPlatformFileType(DevicePlatform.Android);

        protected virtual IEnumerable<string> GetPlatformFileType(DevicePlatform platform)
        {
            return fileTypes != null && fileTypes.TryGetValue(platform, out var types) ? types : Enumerable.Empty<string>();
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string name;

        private DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public abstract class FileBase
    {
        internal FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = System.IO.Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }
    }

    /// <summary>
    /// A picked file on disk.
    /// </summary>
    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }
}

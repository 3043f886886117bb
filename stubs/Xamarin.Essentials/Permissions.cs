// Stand-in for Xamarin.Essentials' Permissions (device half): off a phone nobody is asked, a permission is granted when the file system allows what it stands for.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static partial class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            // There is nobody to ask here, so a request gets what the check finds.
            public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        // Writing to shared storage (the pictures folder): granted when a file can be created there.
        public class StorageWrite : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync()
            {
                try
                {
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
                    string probe = Path.Combine(folder, Path.GetRandomFileName());
                    File.WriteAllBytes(probe, Array.Empty<byte>());
                    File.Delete(probe);
                    return Task.FromResult(PermissionStatus.Granted);
                }
                catch (Exception)
                {
                    return Task.FromResult(PermissionStatus.Denied);
                }
            }
        }
    }
}

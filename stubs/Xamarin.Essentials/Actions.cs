// Stand-in for Xamarin.Essentials 1.x (the served package throws on this platform): Permissions (always granted),
// Launcher and Share (they tell the screen through HostScreen.Show), FilePicker (HostScreen.Ask for a path).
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

    public static class Permissions
    {
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            /// <summary>
            /// Xamarin.Essentials checks or requests the permission from the platform and can
            /// return Denied; here no prompt is shown.
            /// </summary>
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
        }

        public class StorageRead : BasePermission
        {
        }
    }

    public static class Launcher
    {
        /// <summary>
        /// Always true here; Xamarin.Essentials asks the platform whether any installed app can
        /// handle the URI.
        /// </summary>
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(Uri uri)
        {
            HostScreen.Show($"Opened {uri}");
            return Task.CompletedTask;
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath) : base(fullPath)
        {
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            HostScreen.Show($"Shared {request.Title}: {request.File?.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class FilePicker
    {
        /// <summary>Asks the screen for a path; null when the user cancels or names no existing file.</summary>
        public static async Task<FileResult> PickAsync()
        {
            var path = (await HostScreen.Ask("Pick a file"))?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = Path.GetFullPath(path);
            if (!File.Exists(path))
            {
                HostScreen.Show($"No such file: {path}");
                return null;
            }
            return new FileResult(path);
        }
    }
}

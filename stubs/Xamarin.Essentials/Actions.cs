// Stand-in for Xamarin.Essentials 1.x (the served package throws on this platform): Permissions (always granted),
// Launcher and Share (they tell the screen through HostScreen.Show), FilePicker (HostScreen.Ask for a path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public static bool ShouldShowRationale<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().ShouldShowRationale();

        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual void EnsureDeclared()
            {
            }

            public virtual bool ShouldShowRationale() => false;
        }

        public class BasePlatformPermission : BasePermission
        {
        }

        public class StorageRead : BasePlatformPermission
        {
        }

        public class StorageWrite : BasePlatformPermission
        {
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
        }

        public class LocationAlways : BasePlatformPermission
        {
        }
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) => Task.FromResult(true);

        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(string uri)
        {
            HostScreen.Show($"Opened {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public class FileBase
    {
        public FileBase(string fullPath, string contentType = null)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public string ContentType { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath, string contentType = null) : base(fullPath, contentType)
        {
        }
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath, string contentType = null) : base(fullPath, contentType)
        {
        }
    }

    public class ShareTextRequest
    {
        public ShareTextRequest()
        {
        }

        public ShareTextRequest(string text, string title = null)
        {
            Text = text;
            Title = title;
        }

        public string Title { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest()
        {
        }

        public ShareFileRequest(ShareFile file) : this(null, file)
        {
        }

        public ShareFileRequest(string title, ShareFile file)
        {
            Title = title;
            File = file;
        }

        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public class ShareMultipleFilesRequest
    {
        public ShareMultipleFilesRequest()
        {
        }

        public ShareMultipleFilesRequest(string title, IEnumerable<ShareFile> files)
        {
            Title = title;
            Files = files?.ToList();
        }

        public string Title { get; set; }
        public List<ShareFile> Files { get; set; } = new List<ShareFile>();
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));

        public static Task RequestAsync(string text, string title) => RequestAsync(new ShareTextRequest(text, title));

        public static Task RequestAsync(ShareTextRequest request) => Shared(request.Title, request.Text ?? request.Uri);

        public static Task RequestAsync(ShareFileRequest request) => Shared(request.Title, request.File?.FullPath);

        public static Task RequestAsync(ShareMultipleFilesRequest request) =>
            Shared(request.Title, string.Join(", ", request.Files.Select(f => f.FullPath)));

        private static Task Shared(string title, string what)
        {
            HostScreen.Show($"Shared {title}: {what}");
            return Task.CompletedTask;
        }
    }

    public class PickOptions
    {
        public static PickOptions Default => new PickOptions();

        public string PickerTitle { get; set; }
    }

    public static class FilePicker
    {
        /// <summary>Asks the screen for a path; null when the user cancels or names no existing file.</summary>
        public static async Task<FileResult> PickAsync(PickOptions options = null)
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

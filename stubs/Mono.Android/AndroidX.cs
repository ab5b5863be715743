// Stand-in for the AndroidX libraries (AppCompat, Core; not available off Android): AppCompatActivity, ContextCompat,
// ResourcesCompat and FileProvider, which maps files to content:// URIs by the manifest's provider and its paths xml.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace AndroidX.Core.App
{
    // Imported by PlatformService; nothing of it is used.
    public static class ActivityCompat
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // Only the head's DropDownView renderer and its unused helpers ask for these.
        public static Drawable GetDrawable(Context context, int id) => throw new NotSupportedException();

        public static int GetColor(Context context, int id) => throw new NotSupportedException();
    }

    public class FileProvider : Java.Lang.Object
    {
        // content://<authority>/<path name>/<file below that root>, as the provider's paths xml allows.
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            foreach (var (name, root) in Roots(context, authority))
            {
                var relative = Path.GetRelativePath(root, file.AbsolutePath);
                if (!relative.StartsWith("..") && !Path.IsPathRooted(relative))
                    return Android.Net.Uri.Parse("content://" + authority + "/" + Uri.EscapeDataString(name) + "/" + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)));
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }

        // The file a content:// URI of this app's provider stands for (what a receiving app opens).
        public static string GetPathForUri(Context context, Android.Net.Uri uri)
        {
            var parts = uri.ToString().Substring("content://".Length).Split('/');
            var root = Roots(context, parts[0]).FirstOrDefault(r => r.Name == Uri.UnescapeDataString(parts[1])).Root;
            return root == null ? null : Path.Combine(new[] { root }.Concat(parts.Skip(2).Select(Uri.UnescapeDataString)).ToArray());
        }

        // The roots of the manifest's provider with this authority ("${applicationId}" is the package).
        static (string Name, string Root)[] Roots(Context context, string authority)
        {
            var resources = context.Resources;
            XDocument manifest;
            using (var stream = resources.Open("AndroidManifest.xml") ?? throw new ArgumentException("No AndroidManifest.xml in the app."))
                manifest = XDocument.Load(stream);
            var provider = manifest.Descendants("provider").FirstOrDefault(p =>
                ((string)p.Attribute(Android.Content.Res.Resources.AndroidNs + "authorities"))?.Replace("${applicationId}", context.PackageName) == authority)
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var paths = (string)provider.Elements("meta-data").First(m => (string)m.Attribute(Android.Content.Res.Resources.AndroidNs + "name") == "android.support.FILE_PROVIDER_PATHS").Attribute(Android.Content.Res.Resources.AndroidNs + "resource");
            return resources.OpenXml("xml", paths.Replace("@xml/", "")).Root.Elements().Select(e =>
            {
                var folder = e.Name.LocalName == "cache-path" ? Xamarin.Essentials.FileSystem.CacheDirectory : Xamarin.Essentials.FileSystem.AppDataDirectory;
                return ((string)e.Attribute("name"), Path.GetFullPath(Path.Combine(folder, (string)e.Attribute("path") ?? ".")));
            }).ToArray();
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        // No font resources ship with the app.
        public static Typeface GetFont(Context context, int id) =>
            throw new Android.Content.Res.Resources.NotFoundException("Font resource ID #0x" + id.ToString("x8"));
    }
}

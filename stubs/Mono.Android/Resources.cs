// Stand-in for Mono.Android's Android.Content.Res.Resources (no aapt here): the platform's status bar height, and
// files from the resources the app assembly embeds as "Resources/<type>/<name>.xml".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        // android:dimen/status_bar_height; 24 dp on a phone.
        const int StatusBarHeightId = 0x01050010;

        readonly Assembly _package;

        public Resources(Assembly package)
        {
            _package = package;
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        // Only the status bar height is looked up by name.
        public int GetIdentifier(string name, string defType, string defPackage) =>
            defPackage == "android" && name == "status_bar_height" && defType == "dimen" ? StatusBarHeightId : 0;

        /// <summary>
        /// Only the status bar height id resolves in this stub, to 24 times the density (63 at the
        /// default 2.625). Every other id throws, whereas Android resolves any dimension resource
        /// that the app or platform defines.
        /// </summary>
        public float GetDimension(int id) =>
            id == StatusBarHeightId ? 24 * DisplayMetrics.Density : throw new NotFoundException("Resource ID #0x" + id.ToString("x8"));

        /// <summary>
        /// Math.Round rounds halves to even, so 0.5 gives 0 here. Android rounds halves up and
        /// gives at least 1 pixel for a positive dimension.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        // A file resource, e.g. Open("layout", "row") for Resources/layout/row.xml.
        public XDocument OpenXml(string type, string name)
        {
            var stream = Open("Resources/" + type + "/" + name + ".xml") ?? throw new NotFoundException(type + "/" + name + ".xml");
            using (stream)
                return XDocument.Load(stream);
        }

        public Stream Open(string path)
        {
            var resource = _package?.GetManifestResourceNames().FirstOrDefault(n => n.Replace('\\', '/') == path);
            return resource == null ? null : _package.GetManifestResourceStream(resource);
        }

        // A theme's items with its parents' (explicit parent or the dotted prefix), from Resources/values/*.xml.
        public Dictionary<string, string> GetStyleItems(string style)
        {
            var items = new Dictionary<string, string>();
            var name = style?.Replace("@style/", "");
            while (!string.IsNullOrEmpty(name))
            {
                var element = Values().FirstOrDefault(e => e.Name == "style" && (string)e.Attribute("name") == name);
                if (element == null)
                    break;
                foreach (var item in element.Elements("item"))
                    items.TryAdd((string)item.Attribute("name"), item.Value.Trim());
                var parent = (string)element.Attribute("parent");
                name = parent != null ? parent.Replace("@style/", "") : name.Contains('.') ? name.Substring(0, name.LastIndexOf('.')) : null;
            }
            return items;
        }

        IEnumerable<XElement> Values()
        {
            var names = _package?.GetManifestResourceNames() ?? new string[0];
            foreach (var resource in names.Where(n => n.Replace('\\', '/').StartsWith("Resources/values/")))
            {
                using (var stream = _package.GetManifestResourceStream(resource))
                {
                    foreach (var element in XDocument.Load(stream).Root.Elements())
                        yield return element;
                }
            }
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

// Stand-in for Mono.Android's Android.Content.Res.Resources (no aapt here): ids come from the app's Resource
// designer class, files from the resources the app assembly embeds as "Resources/<type>/<name>.xml".
using System;
using System.Collections.Generic;
using System.Globalization;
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
        readonly string _packageName;
        readonly Type _designer;

        public Resources(Assembly package, string packageName)
        {
            _package = package;
            _packageName = packageName;
            _designer = package?.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedTypes().Length > 0);
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (defPackage == "android")
                return name == "status_bar_height" && defType == "dimen" ? StatusBarHeightId : 0;
            var field = Section(defType)?.GetField(name.Replace('.', '_'));
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        public float GetDimension(int id)
        {
            if (id == StatusBarHeightId)
                return 24 * DisplayMetrics.Density;
            return ToPixels(GetValue("dimen", Name(id, "dimen")));
        }

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public string GetString(int id) => GetValue("string", Name(id, "string"));

        // The resource's name, checking it is of the given type ("layout", "id", "drawable", ...).
        public string Name(int id, string type)
        {
            var field = Section(type)?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            return field?.Name ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x8") + " is not a " + type);
        }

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

        public string GetValue(string type, string name)
        {
            var element = Values().FirstOrDefault(e => e.Name == type && (string)e.Attribute("name") == name);
            return element?.Value.Trim() ?? throw new NotFoundException(type + "/" + name);
        }

        // "16dp", "12sp", "3px" to pixels.
        public float ToPixels(string dimension)
        {
            var number = new string(dimension.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            var value = float.Parse(number, CultureInfo.InvariantCulture);
            return dimension.EndsWith("px") ? value : value * DisplayMetrics.Density;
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

        Type Section(string type)
        {
            var name = type == "dimen" ? "Dimension" : type == "attr" ? "Attribute" : char.ToUpperInvariant(type[0]) + type.Substring(1);
            return _designer?.GetNestedType(name);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

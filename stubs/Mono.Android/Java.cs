// Stand-in for Mono.Android's Java bindings (no Java VM here): Java.Lang.Object as a plain managed base, Java.IO.File.
using System.IO;

namespace Java.Lang
{
    public class Object
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string parent, string child)
        {
            AbsolutePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(parent ?? "", child));
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
    }
}

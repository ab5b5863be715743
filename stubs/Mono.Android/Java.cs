// Stand-in for Mono.Android's Java bindings (no Java VM here): Java.Lang.Object as a plain managed base, Java.IO.File.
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
    }
}

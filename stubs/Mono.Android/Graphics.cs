// Stand-in for Mono.Android's Android.Graphics (no Android here): the value types the head passes around.
namespace Android.Graphics
{
    public class Rect : Java.Lang.Object
    {
        public int Top { get; }
    }

    public struct Color
    {
        // Nothing reads a colour's channels off Android.
        public Color(int argb)
        {
        }

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);

        public static int GetRedComponent(int color) => (color >> 16) & 0xFF;

        public static int GetGreenComponent(int color) => (color >> 8) & 0xFF;

        public static int GetBlueComponent(int color) => color & 0xFF;
    }

    public class Typeface : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

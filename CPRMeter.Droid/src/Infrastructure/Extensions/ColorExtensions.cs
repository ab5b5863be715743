/*
 * Converts a packed ARGB integer to an Android Color, keeping red, green and blue and making it
 * fully opaque.
 */
using Android.Graphics;

namespace CPRMeter.Droid.Infrastructure.Extensions
{
    public static class ColorExtensions
    {
        public static Color GetColorFromInteger(this int color)
        {
            return Color.Rgb(Color.GetRedComponent(color), Color.GetGreenComponent(color), Color.GetBlueComponent(color));
        }
    }
}

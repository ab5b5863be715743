// Stand-in for FFImageLoading 2.4 (Android builds; not served here): CachedImageRenderer.Init and the px/dp helper.
namespace FFImageLoading.Extensions
{
    public static class UnitsExtensions
    {
        // Pixels to density-independent units at the display's density, e.g. 63 px at 2.625 → 24.
        public static double PixelsToDp(this int px) => px / (double)Android.App.Application.Context.Resources.DisplayMetrics.Density;
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        // The app shows no CachedImage; there is nothing to set up.
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

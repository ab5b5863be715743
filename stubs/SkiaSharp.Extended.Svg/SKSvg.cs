// Stand-in for SkiaSharp.Extended.Svg 1.60 (not served here): the two members SvgImage reads. Nothing in the app
// creates or loads an SKSvg (SvgImage.SvgSource is never set), so there is no document to read.
namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        public SKRect ViewBox { get; }

        public SKPicture Picture { get; }
    }
}

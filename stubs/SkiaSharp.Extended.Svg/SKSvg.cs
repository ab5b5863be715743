// Stand-in for SkiaSharp.Extended.Svg 1.60 (not served here): SKSvg reads the document's size (width/height and
// viewBox) for real, but it is a placeholder renderer: Picture is an empty picture of that size, no shapes drawn.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        public SKSvg()
        {
        }

        public SKSize CanvasSize { get; private set; }

        public SKRect ViewBox { get; private set; }

        public SKPicture Picture { get; private set; }

        public SKPicture Load(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                return Load(stream);
            }
        }

        public SKPicture Load(Stream stream)
        {
            var svg = XDocument.Load(stream).Root;
            var box = ((string)svg.Attribute("viewBox"))?.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
            var viewBox = box?.Length == 4 ? SKRect.Create(box[0], box[1], box[2], box[3]) : SKRect.Empty;
            var width = Length((string)svg.Attribute("width"), viewBox.Width);
            var height = Length((string)svg.Attribute("height"), viewBox.Height);
            CanvasSize = new SKSize(width, height);
            ViewBox = viewBox.IsEmpty ? SKRect.Create(CanvasSize) : viewBox;
            using (var recorder = new SKPictureRecorder())
            {
                // A clip keeps the picture from collapsing to Skia's empty picture, so its cull rect is the canvas.
                recorder.BeginRecording(SKRect.Create(CanvasSize)).ClipRect(SKRect.Create(CanvasSize));
                Picture = recorder.EndRecording();
            }
            return Picture;
        }

        /// <summary>A length in user units ("24", "24px", "24pt"); percentages and missing values give the fallback.</summary>
        private static float Length(string value, float fallback)
        {
            if (string.IsNullOrWhiteSpace(value) || value.EndsWith("%"))
            {
                return fallback;
            }
            var number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
            return float.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var length)
                ? length * (value.EndsWith("pt") ? 4f / 3f : 1f)
                : fallback;
        }
    }
}

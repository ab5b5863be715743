using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.MarkupExtensions
{
    /// <summary>
    /// Names the font file of a family for a weight, e.g. Lato + W700 gives Lato-Bold.ttf, the
    /// file names the styles use.
    /// </summary>
    [ContentProperty(nameof(FontFamily))]
    public class FontFamilyFromWeightExtension : IMarkupExtension<string>
    {
        public string FontFamily { get; set; }

        public FontWeight FontWeight { get; set; } = FontWeight.W400;

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            var style = FontWeight <= FontWeight.W300 ? "Light" : FontWeight >= FontWeight.W600 ? "Bold" : "Regular";
            return $"{FontFamily}-{style}.ttf";
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

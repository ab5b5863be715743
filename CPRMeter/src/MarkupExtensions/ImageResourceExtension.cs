using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.MarkupExtensions
{
    /// <summary>
    /// Loads an image embedded in this assembly by its manifest name, e.g.
    /// CPRMeter.Assets.Images.trashbox.png. Needs no service provider, so code can call it too.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return Source == null ? null : ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

using I18NPortable;
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// Builds the "caption  value" rows of the statistic views; the value is bound to one of the
    /// view's own properties. Card builds the bordered frame they and BorderView sit in.
    /// </summary>
    internal static class StatisticRow
    {
        public static View Create(BindableObject source, string captionKey, string propertyName, string stringFormat = null)
        {
            var value = new Label { FontFamily = "Lato-Bold.ttf", FontSize = 16, HorizontalOptions = LayoutOptions.EndAndExpand };
            value.SetBinding(Label.TextProperty, new Binding(propertyName, source: source, stringFormat: stringFormat));
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = I18N.Current[captionKey], FontSize = 16, TextColor = Color.FromHex("#666666") },
                    value
                }
            };
        }

        public static Frame Card(View content)
        {
            return new Frame
            {
                Padding = new Thickness(15),
                BackgroundColor = Color.White,
                BorderColor = Color.FromHex("#CCCCCC"),
                CornerRadius = 8,
                HasShadow = false,
                Content = content
            };
        }
    }
}

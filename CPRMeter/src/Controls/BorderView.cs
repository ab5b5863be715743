using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// A bordered card with an icon and a title above its MainContent.
    /// </summary>
    public class BorderView : ContentView
    {
        /// <summary>
        /// Updates the label only when the value changes. With the null default, the title stays
        /// empty until one is set.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(BorderView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BorderView)bindable)._title.Text = (string)newValue);

        /// <summary>
        /// Takes an ImageSource or a string "resource://name" for an image embedded in this
        /// assembly. Typed object, so the string is not first turned into a UriImageSource.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            nameof(ImageSource), typeof(object), typeof(BorderView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BorderView)bindable)._image.Source = (ImageSource)newValue,
            coerceValue: (bindable, value) => CoerceResource(value));

        /// <summary>
        /// Only the inner host's Content is replaced, so the card and its header row stay in place
        /// when the content changes.
        /// </summary>
        public static readonly BindableProperty MainContentProperty = BindableProperty.Create(
            nameof(MainContent), typeof(View), typeof(BorderView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((BorderView)bindable)._mainContent.Content = (View)newValue);

        /// <summary>
        /// The children are built in field initializers, so they exist before any change callback
        /// can reach them.
        /// </summary>
        private readonly Label _title = new Label { FontSize = 18, FontFamily = "Lato-Bold.ttf", TextColor = Color.FromHex("#1F1F1F"), VerticalOptions = LayoutOptions.Center };
        private readonly Image _image = new Image { HeightRequest = 20, WidthRequest = 20, VerticalOptions = LayoutOptions.Center };
        private readonly ContentView _mainContent = new ContentView();

        public BorderView()
        {
            // The card holds a vertical stack: a header row with the image left of the title, then
            // the content host.
            Content = StatisticRow.Card(new StackLayout
            {
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _image, _title } },
                    _mainContent
                }
            });
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource ImageSource
        {
            // The getter uses "as" because the stored type is object. After coercion the stored
            // value is an ImageSource or null.
            get => GetValue(ImageSourceProperty) as ImageSource;
            set => SetValue(ImageSourceProperty, value);
        }

        public View MainContent
        {
            get => (View)GetValue(MainContentProperty);
            set => SetValue(MainContentProperty, value);
        }

        private static object CoerceResource(object value)
        {
            const string scheme = "resource://";
            return value is string text && text.StartsWith(scheme)
                ? ImageSource.FromResource(text.Substring(scheme.Length), typeof(BorderView).Assembly)
                : value as ImageSource;
        }
    }
}

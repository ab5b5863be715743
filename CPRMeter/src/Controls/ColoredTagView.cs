/*
 * A tag in a rounded, shadowless frame that shows an image and a label side by side. Change
 * callbacks copy the text, image and background colour into the child views. The image stays
 * hidden until a source arrives, so a text-only tag shows no empty icon.
 */
using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// A small coloured tag: an icon and a short text.
    /// </summary>
    public class ColoredTagView : ContentView
    {
        public static readonly BindableProperty TextValueProperty = BindableProperty.Create(
            nameof(TextValue), typeof(string), typeof(ColoredTagView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ColoredTagView)bindable)._text.Text = (string)newValue);

        /// <summary>
        /// Unlike text and colour, this goes through UpdateImage, because a change must also toggle
        /// the image's visibility.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
            nameof(ImageSource), typeof(ImageSource), typeof(ColoredTagView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ColoredTagView)bindable).UpdateImage());

        /// <summary>
        /// The callback runs only on a change. While the colour is still Color.Default, the frame
        /// keeps its own background.
        /// </summary>
        public static readonly BindableProperty BgColorProperty = BindableProperty.Create(
            nameof(BgColor), typeof(Color), typeof(ColoredTagView), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((ColoredTagView)bindable)._frame.BackgroundColor = (Color)newValue);

        private readonly Frame _frame;
        /// <summary>
        /// Starts hidden because UpdateImage only runs on a change, and the default source is null.
        /// </summary>
        private readonly Image _image = new Image { HeightRequest = 17, WidthRequest = 17, VerticalOptions = LayoutOptions.Center, IsVisible = false };
        private readonly Label _text = new Label { FontSize = 14, FontFamily = "Lato-Bold.ttf", TextColor = Color.FromHex("#666666"), VerticalOptions = LayoutOptions.Center };

        public ColoredTagView()
        {
            // Built in the constructor rather than an initializer, because its content refers to
            // the instance fields _image and _text.
            _frame = new Frame
            {
                Padding = new Thickness(7, 4),
                CornerRadius = 3,
                HasShadow = false,
                Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 7, Children = { _image, _text } }
            };
            Content = _frame;
        }

        public string TextValue
        {
            get => (string)GetValue(TextValueProperty);
            set => SetValue(TextValueProperty, value);
        }

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public Color BgColor
        {
            get => (Color)GetValue(BgColorProperty);
            set => SetValue(BgColorProperty, value);
        }

        /// <summary>
        /// Reads the property back instead of using the callback's new value; both hold the same
        /// source at this point.
        /// </summary>
        private void UpdateImage()
        {
            _image.Source = ImageSource;
            // Clearing the source hides the image again rather than leaving a blank slot.
            _image.IsVisible = ImageSource != null;
        }
    }
}

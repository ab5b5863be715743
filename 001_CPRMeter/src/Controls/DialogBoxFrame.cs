using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// The white card of a dialog. Its look is set through the DialogBoxFrame extensions
    /// (DisableShadow, EnableLogo) before the content goes in.
    /// </summary>
    public class DialogBoxFrame : Frame
    {
        public static readonly BindableProperty IsLogoVisibleProperty = BindableProperty.Create(
            nameof(IsLogoVisible), typeof(bool), typeof(DialogBoxFrame), false, propertyChanged: OnIsLogoVisibleChanged);

        public DialogBoxFrame()
        {
            Padding = new Thickness(0);
            BackgroundColor = Color.White;
            BorderColor = Color.White;
            CornerRadius = 8;
        }

        public bool IsLogoVisible
        {
            get => (bool)GetValue(IsLogoVisibleProperty);
            set => SetValue(IsLogoVisibleProperty, value);
        }

        private static void OnIsLogoVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The logo sits above the content through a template, so Content stays the form itself.
            ((DialogBoxFrame)bindable).ControlTemplate = (bool)newValue
                ? new ControlTemplate(() => new StackLayout
                {
                    Children =
                    {
                        new Image
                        {
                            HeightRequest = 40,
                            HorizontalOptions = LayoutOptions.Center,
                            Source = ImageSource.FromResource("CPRMeter.Assets.Images.cprmeter_icon.png", typeof(DialogBoxFrame).Assembly)
                        },
                        new ContentPresenter()
                    }
                })
                : null;
        }
    }
}

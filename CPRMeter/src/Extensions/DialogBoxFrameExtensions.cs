using CPRMeter.Controls;
using Xamarin.Forms;

namespace CPRMeter.Extensions
{
    public static class DialogBoxFrameExtensions
    {
        public static void DisableShadow(this DialogBoxFrame frame)
        {
            frame.HasShadow = false;
        }

        /// <summary>
        /// Shows the CPRmeter logo above the frame's content.
        /// </summary>
        public static void EnableLogo(this DialogBoxFrame frame)
        {
            // The logo sits above the content through a template, so Content stays the form itself.
            frame.ControlTemplate = new ControlTemplate(() => new StackLayout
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
            });
        }
    }
}

using Xamarin.Forms;

namespace CPRMeter.Controls
{
    /// <summary>
    /// The white card of a dialog. Its look is set through the DialogBoxFrame extensions
    /// (DisableShadow, EnableLogo) before the content goes in.
    /// </summary>
    public class DialogBoxFrame : Frame
    {
        public DialogBoxFrame()
        {
            Padding = new Thickness(0);
            BackgroundColor = Color.White;
            BorderColor = Color.White;
            CornerRadius = 8;
        }
    }
}

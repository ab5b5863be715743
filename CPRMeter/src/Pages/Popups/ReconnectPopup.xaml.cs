using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReconnectPopup : BaseDialogPage
    {
        /// <summary>
        /// Shown by the connect page when the meter drops; its bindings expect a
        /// ReconnectViewModel.
        /// </summary>
        public ReconnectPopup()
        {
            InitializeComponent();
        }
    }
}

using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionsPopup : BaseDialogPage
    {
        /// <summary>
        /// Explains the Bluetooth and location permissions after the first-run consent; its
        /// bindings expect a PermissionsViewModel.
        /// </summary>
        public PermissionsPopup()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a dialog page, derived from BaseDialogPage, whose XAML is compiled at build
 * time.
 */
using CPRMeter.ViewModels.Popups;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BatteryLowPopup : BaseDialogPage
    {
        public BatteryLowPopup()
        {
            // Builds the controls declared in the XAML; they exist only after this call.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind of the password dialog; it only loads its XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordPopup : BaseDialogPage
    {
        public PasswordPopup()
        {
            InitializeComponent();
        }
    }
}

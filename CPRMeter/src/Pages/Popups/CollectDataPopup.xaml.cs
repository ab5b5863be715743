/*
 * Code-behind for a dialog page whose layout comes from compiled XAML.
 */
using CPRMeter.ViewModels.Popups;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollectDataPopup : BaseDialogPage
    {
        public CollectDataPopup()
        {
            // Builds the XAML-declared elements; they are unset before this call.
            InitializeComponent();
        }
    }
}

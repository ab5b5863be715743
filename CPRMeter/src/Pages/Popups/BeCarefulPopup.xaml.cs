/*
 * A popup dialog page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeCarefulPopup : BaseDialogPage {
        public BeCarefulPopup() {
            // Builds the controls declared in the XAML; without this the page is empty.
            InitializeComponent();
        }
    }
}

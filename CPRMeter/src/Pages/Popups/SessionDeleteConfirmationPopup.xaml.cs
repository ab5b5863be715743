/*
 * Code-behind for a compiled-XAML dialog page; it only loads its markup and adds nothing beyond
 * BaseDialogPage.
 */
using ReactiveUI;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionDeleteConfirmationPopup : BaseDialogPage
    {
        public SessionDeleteConfirmationPopup()
        {
            // Builds the controls declared in the XAML, so named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}

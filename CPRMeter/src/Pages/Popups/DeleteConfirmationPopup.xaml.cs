/*
 * Popup page built on BaseDialogPage; its constructor only loads the layout compiled from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteConfirmationPopup : BaseDialogPage
    {
        public DeleteConfirmationPopup()
        {
            // Builds the controls declared in the paired XAML, so they exist before use.
            InitializeComponent();
        }
    }
}

/*
 * Builds a BaseDialogPage subclass whose constructor only loads its XAML-declared content.
 */
namespace CPRMeter.Pages.Popups
{
    public partial class DisconnectPopup : BaseDialogPage
    {
        public DisconnectPopup()
        { InitializeComponent(); }
    }
}

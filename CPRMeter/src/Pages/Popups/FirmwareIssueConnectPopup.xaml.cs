/*
 * Popup dialog page built on BaseDialogPage, with its content defined in XAML.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CPRMeter.Pages;

namespace CPRMeter.Pages.Popups
{
    public partial class FirmwareIssueConnectPopup : BaseDialogPage
    {
        public FirmwareIssueConnectPopup()
        {
            // Builds the XAML-declared elements, so it must run before any of them are used.
            InitializeComponent();
        }
    }
}

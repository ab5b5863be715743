using System.Reactive;
using System.Reactive.Linq;
using CPRMeter.Core.Services.Ble;
using Zalrevel.Mobile.Services;
using CPRMeter.Resources.Translations;
using Xamarin.Forms.Xaml;

namespace CPRMeter.Pages.Popups
{
    public partial class FirmwareUpdatePopup : BaseDialogPage
    {
        public FirmwareUpdatePopup()
        {
            // Loads the layout from the XAML markup; named controls stay null until then.
            InitializeComponent();
        }
    }
}

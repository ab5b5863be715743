/*
 * Backs the low-battery popup. On creation it builds a description from the localized template and
 * the stored device name, and logs a view event. The OK action logs the selection, persists a
 * preference flag, broadcasts DialogResult.Ok through MessagingCenter and then navigates back, so
 * listeners get the result before the popup leaves the stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Zalrevel.Events.Models.Enums;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using DialogResult = CPRMeter.Enums.DialogResult;

namespace CPRMeter.ViewModels.Popups
{
    public class BatteryLowViewModel : BaseViewModel
    {
        private string _firmwareBatteryLowDescription;

        public string FirmwareBatteryLowDescription
        {
            get => _firmwareBatteryLowDescription;
            set
            {
                // Ordinal comparison skips raising PropertyChanged when the text is unchanged, so
                // bindings are not refreshed needlessly.
                if (string.Equals(_firmwareBatteryLowDescription, value, StringComparison.Ordinal)) return;
                _firmwareBatteryLowDescription = value;
                this.RaisePropertyChanged(nameof(FirmwareBatteryLowDescription));
            }
        }

        /// <summary>
        /// Expression-bodied, so every read of this property creates a new command wrapping
        /// OnOkButton.
        /// </summary>
        public ICommand OkButtonCommand => SingleExecutionCommand.FromFunc(OnOkButton);

        public BatteryLowViewModel
        (
            II18N strings, 
            INavigationService navigationService,
            IPlatformService platformService,
            IDeviceManager deviceManager
        ) : base(strings, navigationService, platformService)
        {
            // A missing key yields an empty string, so Split gives one empty element,
            // ElementAtOrDefault(1) is null and the template gets an empty name. For "Alpha Beta"
            // it gets "Beta", while "Alpha  Beta" with two spaces gives an empty second element,
            // which is not null and is used as is.
            var deviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);
            // Takes the second space-separated word of the stored device name, or the whole name
            // when it has no space.
            FirmwareBatteryLowDescription = string.Format(Strings["FirmwareBatteryLowDescription"], deviceName.Split(' ').ElementAtOrDefault(1) ?? deviceName);

            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BatteryLowPopup"), InteractionType.VIEWED);
        }

        private async Task OnOkButton()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BatteryLowPopup"), InteractionType.SELECTED, "User Manually Canceled Update FW");
            Preferences.Set(ApplicationPreferences.IsUserManuallyAllowBatteryPopup, true);
            MessagingCenter.Send(this, "DialogResult", DialogResult.Ok);
            await NavigationService.GoBackAsync();
        }
    }
}

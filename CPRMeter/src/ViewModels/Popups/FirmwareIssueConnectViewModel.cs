/*
 * Backs a popup shown when connecting hits a firmware problem. The constructor reads the stored
 * device name and formats a title and two description texts with it, picking the first description
 * by platform. FirmwareIssueState starts at IsDeviceForgot. The settings action moves it to
 * Reconnect and opens Bluetooth settings. The reconnect action moves it to Reconecting, broadcasts
 * a ConnectPage message, waits three seconds and closes the popup. Cancel just closes the popup.
 */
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
using Plugin.BluetoothLE;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.ViewModels.Popups
{
    public class FirmwareIssueConnectViewModel : BaseViewModel
    {
        private readonly IPlatformService _platformService;
        private readonly IDeviceManager _deviceManager;        
        /// <summary>
        /// Only OnGoSettings and OnReconnect change this state, and nothing in this class moves it
        /// back to IsDeviceForgot.
        /// </summary>
        private FirmwareIssueState _firmwareIssueState = FirmwareIssueState.IsDeviceForgot;
        public FirmwareIssueState FirmwareIssueState
        {
            get => _firmwareIssueState;
            set 
            {
                // Setting the same state again raises no PropertyChanged event, so bindings react
                // only to real transitions.
                if (_firmwareIssueState == value) return;
                _firmwareIssueState = value;
                this.RaisePropertyChanged(nameof(FirmwareIssueState));
            }
        }
        
        private string _firmwareIssueTitle;
        public string FirmwareIssueTitle
        {
            get => _firmwareIssueTitle;
            set 
            {
                // As with the other text properties, the comparison ignores case, so text that
                // differs only in case raises no notification.
                if (string.Equals(_firmwareIssueTitle, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _firmwareIssueTitle = value;
                this.RaisePropertyChanged(nameof(FirmwareIssueTitle));
            }
        }

        private string _firmwareIssueDescriptionPartOne;
        public string FirmwareIssueDescriptionPartOne
        {
            get => _firmwareIssueDescriptionPartOne;
            set 
            {
                if (string.Equals(_firmwareIssueDescriptionPartOne, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _firmwareIssueDescriptionPartOne = value;
                this.RaisePropertyChanged(nameof(FirmwareIssueDescriptionPartOne));
            }
        }

        private string _firmwareIssueDescriptionPartTwo;
        public string FirmwareIssueDescriptionPartTwo
        {
            get => _firmwareIssueDescriptionPartTwo;
            set 
            {
                if (string.Equals(_firmwareIssueDescriptionPartTwo, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _firmwareIssueDescriptionPartTwo = value;
                this.RaisePropertyChanged(nameof(FirmwareIssueDescriptionPartTwo));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _deviceName = value;
                this.RaisePropertyChanged(nameof(DeviceName));
            }
        }

        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);
        public ICommand SettingsCommand => SingleExecutionCommand.FromFunc(OnGoSettings);
        public ICommand ReconnectCommand => SingleExecutionCommand.FromFunc(OnReconnect);
        
        public FirmwareIssueConnectViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService, IDeviceManager deviceManager)
            : base(strings, navigationService, platformService)
        {
            _platformService = platformService;
            _deviceManager = deviceManager;

            // The empty default means every Split below works on a non-null string even before any
            // device name is saved.
            DeviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);

            // This and the description strings use the second space-separated word of the stored
            // name, or the whole name when it has no space.
            FirmwareIssueTitle = string.Format(Strings["firmwareIssueTitle"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);

            // On platforms other than Android and iOS, this stays empty, so part one of the
            // description formats to an empty string.
            var firmwareIssuePartOne = string.Empty;
            if (Device.RuntimePlatform == Device.Android)
                firmwareIssuePartOne = Strings["firmwareIssueDescription_PT1_2_Android"];
            else if (Device.RuntimePlatform == Device.iOS)
                firmwareIssuePartOne = Strings["firmwareIssueDescription_PT1_2"];

            FirmwareIssueDescriptionPartOne = string.Format(firmwareIssuePartOne, DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);

            FirmwareIssueDescriptionPartTwo = string.Format(Strings["firmwareIssueDescription_PT2"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);

            // The constructor logs the popup as a SWIPE interaction, while the two actions below
            // log NAVIGATION with a label.
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareIssueConnectPopup"),
                InteractionType.SWIPE);
        }

        /// <summary>
        /// Unlike the disconnect popup, cancelling here sends no message, so listeners get no
        /// signal of the choice.
        /// </summary>
        private async Task OnCancel()
        {
            await NavigationService.GoBackAsync();
        }

        private async Task OnGoSettings()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareIssueConnectPopup"),
                InteractionType.NAVIGATION,"Open Bluetooth settings");
            
            // The state changes before settings open, so the view is already in the Reconnect
            // state when the user comes back to the app.
            FirmwareIssueState = FirmwareIssueState.Reconnect;
            // iOS goes through the injected platform service; every other platform, Android
            // included, uses the Bluetooth adapter's own OpenSettings.
            if (Device.RuntimePlatform == Device.iOS)
            {
                _platformService.OpenBluetoothSettings();
            }
            else
            {
                CrossBleAdapter.Current.OpenSettings();
            }
        }

        private async Task OnReconnect()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("FirmwareIssueConnectPopup"),
                InteractionType.NAVIGATION,"Reconnect device");

            FirmwareIssueState = FirmwareIssueState.Reconecting;
            // The message carries no payload, only the ConnectPage key. Subscribers must register
            // with FirmwareIssueConnectViewModel as the sender type.
            MessagingCenter.Send(this,ApplicationPreferences.ConnectPage);
            // The popup stays open in the Reconecting state for a fixed 3000 ms before closing,
            // whether or not the connection has finished.
            await Task.Delay(3000);
            // The popup closes without waiting for the outcome of the reconnect it started.
            await NavigationService.GoBackAsync();
        }
    }
}

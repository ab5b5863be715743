/*
 * Backs a popup that asks whether to disconnect the device. The constructor reads the stored
 * device name, builds the localized question from it and logs an analytics event. Either button
 * closes the popup and then sends the chosen DialogResult through MessagingCenter under
 * "DialogResult", so subscribers get the answer only after the popup has left the navigation
 * stack.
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
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.ViewModels.Popups
{
    public class DisconnectViewModel : BaseViewModel
    {
        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                // The comparison ignores case, so a new value that differs only in letter case is
                // not stored and raises no change notification.
                if (string.Equals(_deviceName, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _deviceName = value;
                this.RaisePropertyChanged(nameof(DeviceName));
            }
        }

        private string _disconnectMessage;
        public string DisconnectMessage
        {
            get => _disconnectMessage;
            set
            {
                if (string.Equals(_disconnectMessage, value, System.StringComparison.OrdinalIgnoreCase)) return;
                _disconnectMessage = value;
                this.RaisePropertyChanged(nameof(DisconnectMessage));
            }
        }

        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancelButton);
        public ICommand YesCommand => SingleExecutionCommand.FromFunc(OnYesButton);

        public DisconnectViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            // The empty-string default keeps the Split below from running on null when no name has
            // been stored yet.
            DeviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);

            // Only the stored name's second word fills the placeholder, e.g. "Meter 42A" gives
            // "42A"; a name without a space goes in whole.
            DisconnectMessage = string.Format(Strings["askDisconnect"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);

            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("DisconnectPopup"),
                InteractionType.SWIPE);
        }

        private async Task OnCancelButton()
        {
            ClosePopup(DialogResult.Cancel);
        }

        private async Task OnYesButton()
        {
            ClosePopup(DialogResult.Yes);
        }

        /// <summary>
        /// Because this is async void, OnCancelButton and OnYesButton return before navigation
        /// finishes, and their callers cannot await or catch failures from it.
        /// </summary>
        private async void ClosePopup(DialogResult result)
        {
            await NavigationService.GoBackAsync();
            // This runs only after GoBackAsync completes. Subscribers must register with
            // DisconnectViewModel as the sender type to receive it.
            MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

/*
 * Runs a reconnect popup for a lost device. The constructor loads the saved device name and title
 * from Preferences and formats three localized texts around the name. OnReconnect moves
 * ConnectState through Reconnecting and ConnectionFailed and counts attempts in CurrentAttempt. A
 * successful connection closes the popup and signals the connect page with true; using up the
 * attempts or pressing Back signals it with false. Outcomes travel through MessagingCenter on the
 * ConnectPage and "DialogResult" keys, and through the App.IsReconnectPopupShowed flag, which is
 * cleared on success.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using I18NPortable;
using ReactiveUI;
using Zalrevel.Events.Models.Enums;
using CPRMeter.Enums;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.Constants;
using CPRMeter.Helpers;

namespace CPRMeter.ViewModels.Popups
{
    /// <summary>
    /// Reconnect popup for a lost device. It allows MaxAttempts failed attempts, then closes and
    /// sends the user back to the connect page.
    /// </summary>
    public class ReconnectViewModel : BaseViewModel
    {
        //------------------------------------------------------------

        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Starts as ConnectionFailed, so the popup opens in the failed state until the user starts
        /// a reconnect.
        /// </summary>
        private ConnectState _connectState = ConnectState.ConnectionFailed;
        /// <summary>
        /// This is a 1-based number for the attempt about to be made; OnReconnect pre-increments it
        /// on each failure.
        /// </summary>
        private int _currentAttempt = 1;
        private const int MaxAttempts = 3;
        private bool _isReconnected = false;
        private string _connectionFailedTitle;
        private string _deviceName;
        private string _reconnectingDescription;
        private string _connectionFailedDescription;
        private string _connectionFinallyFailedDescription;

        //------------------------------------------------------------
        
        public ConnectState ConnectState
        {
            get => _connectState;
            set
            {
                if (_connectState == value)
                    return;

                _connectState = value;
                RaisePropertyChanged(nameof(ConnectState));
            }
        }

        public int CurrentAttempt
        {
            get => _currentAttempt;
            set
            {
                if (_currentAttempt == value)
                    return;

                _currentAttempt = value;
                RaisePropertyChanged(nameof(CurrentAttempt));
            }
        }
        
        public string ConnectionFailedTitle
        {
            get => _connectionFailedTitle;
            set
            {
                if (string.Equals(_connectionFailedTitle, value))
                    return;

                _connectionFailedTitle = value;
                RaisePropertyChanged(nameof(ConnectionFailedTitle));
            }
        }

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value))
                    return;

                _deviceName = value;
                RaisePropertyChanged(nameof(DeviceName));
            }
        }

        public string ReconnectingDescription
        {
            get => _reconnectingDescription;
            set
            {
                if (string.Equals(_reconnectingDescription, value))
                    return;

                _reconnectingDescription = value;
                RaisePropertyChanged(nameof(ReconnectingDescription));
            }
        }

        public string ConnectionFailedDescription
        {
            get => _connectionFailedDescription;
            set
            {
                if (string.Equals(_connectionFailedDescription, value))
                    return;

                _connectionFailedDescription = value;
                RaisePropertyChanged(nameof(ConnectionFailedDescription));
            }
        }

        public string ConnectionFinallyFailedDescription
        {
            get => _connectionFinallyFailedDescription;
            set
            {
                if (string.Equals(_connectionFinallyFailedDescription, value))
                    return;

                _connectionFinallyFailedDescription = value;
                RaisePropertyChanged(nameof(ConnectionFinallyFailedDescription));
            }
        }
        //------------------------------------------------------------
        
        public ICommand BackCommand => SingleExecutionCommand.FromFunc(OnBack);
        public ICommand ReconnectCommand => SingleExecutionCommand.FromFunc(OnReconnect);

        //------------------------------------------------------------
        
        public ReconnectViewModel(
            II18N strings,
            INavigationService navigationService,
            IPlatformService platformService,
            IDeviceManager deviceManager)
            : base(strings, navigationService, platformService)
        {
            _deviceManager = deviceManager;

            CurrentAttempt = 1;

            // Falls back to an empty string, which then goes into every description whole:
            // "".Split(' ') yields one empty element, so ElementAtOrDefault(1) is null and the ??
            // picks DeviceName.
            DeviceName =  Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);
            var savedTitle = Preferences.Get(ApplicationPreferences.ConnectionFailedTitle, string.Empty);
            // A saved title that is null, empty or whitespace is replaced by the localized
            // fallback text.
            ConnectionFailedTitle = string.IsNullOrWhiteSpace(savedTitle) ? Strings["connectionFailedTwo"] : savedTitle;
            // The second word of DeviceName is put into the text, e.g. "a b" gives "b"; a name
            // without a space goes in whole.
            ConnectionFailedDescription = string.Format(Strings["connectionFailedDescription"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);
            ConnectionFinallyFailedDescription= string.Format(Strings["reconnectingDescription2"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);
            ReconnectingDescription = string.Format(Strings["reconnectingDescription"], DeviceName.Split(' ').ElementAtOrDefault(1) ?? DeviceName);
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("ReconnectPopup"), InteractionType.Appear, null, EventType.Popup, null);
        }

        /// <summary>
        /// Closes without sending a "DialogResult" message; only the connect page hears about it,
        /// with false.
        /// </summary>
        private async Task OnBack()
        {
            await NavigationService.GoBackAsync(); // close popup
            MessagingCenter.Send(this, ApplicationPreferences.ConnectPage, false); // back to connect page
        }

        private async Task OnReconnect()
        {
            // The Reconnect message goes out before the connection attempt starts.
            ConnectState = ConnectState.Reconnecting;
            MessagingCenter.Send(this, ApplicationPreferences.Reconnect);

            // Connects to whichever device the manager currently returns from GetDevice.
            var result = await _deviceManager.ConnectToDeviceAsync(_deviceManager.GetDevice());

            if (result)
            {
                // The flag is cleared only on this success path.
                App.IsReconnectPopupShowed = false;
                // ClosePopup is not awaited, so the ConnectPage message below runs as soon as
                // ClosePopup reaches its first pending await, and it may reach subscribers before
                // the "DialogResult" message.
                ClosePopup(DialogResult.Ok);
                MessagingCenter.Send(this, ApplicationPreferences.ConnectPage, true);
            }
            else
            {
                // The counter is pre-incremented and then compared. Failures at attempts 1 and 2
                // give 2 and 3, which keep the popup open in ConnectionFailed. A failure at
                // attempt 3 gives 4 > 3 and ends it, so exactly MaxAttempts failures are allowed.
                if (++CurrentAttempt > MaxAttempts)
                {
                    // On the final failure the connect page is signalled before the popup closes,
                    // the reverse of the order on success.
                    MessagingCenter.Send(this, ApplicationPreferences.ConnectPage, false);
                    ClosePopup(DialogResult.Back);
                }
                else
                {
                    ConnectState = ConnectState.ConnectionFailed;
                }
            }
        }

        /// <summary>
        /// Pops the popup first and publishes the result only after the navigation back completes.
        /// </summary>
        private async void ClosePopup(DialogResult result)
        {
            await NavigationService.GoBackAsync(); // close popup

            MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

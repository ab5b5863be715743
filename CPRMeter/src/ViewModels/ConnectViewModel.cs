/*
 * Drives the home tab's page state and connection state from Bluetooth and location changes, scan
 * results and popup answers. Scanning and connecting go through IDeviceManager, whose Devices
 * collection is bound directly; after a connect, the name, battery level and firmware version are
 * read back from Preferences. Popups are opened by navigation and answer through MessagingCenter
 * messages, several sharing the name "DialogResult" and told apart by sender type. Fields holding
 * the session being imported or removed, and flags for a user disconnect or a shown firmware
 * update, bridge each request to its answer. A lost connection raises ConnectionLost and opens
 * ReconnectPopup unless such a flag or App.IsReconnectPopupShowed says otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.ViewModels.Popups;
using I18NPortable;
using Plugin.BluetoothLE;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Zalrevel.Ble;
using Device = Xamarin.Forms.Device;
using DialogResult = CPRMeter.Enums.DialogResult;

namespace CPRMeter.ViewModels
{
    /// <summary>
    /// Home tab: finds CPR meters, connects to one, lists the sessions stored on it and starts
    /// their download, removal and the disconnect. A dropped connection opens ReconnectPopup.
    /// </summary>
    public class ConnectViewModel : BaseViewModel
    {
        //------------------------------------------------------------

        /// <summary>
        /// Below this battery level (%) a firmware update is not started; BatteryLowPopup says so.
        /// </summary>
        private const double LowBatteryLevelPercent = 30;

        private readonly IDeviceManager _deviceManager;
        private readonly IDataService _dataService;
        /// <summary>
        /// Starts as Searching because the constructor starts a scan.
        /// </summary>
        private ConnectPageState _pageState = ConnectPageState.Searching;
        private BleConnectionStatus _connectionStatus = BleConnectionStatus.Idle;
        private ObservableCollection<CprSession> _sessions = new ObservableCollection<CprSession>();
        private string _deviceName;
        private string _batteryLevel;
        private bool _isScanning;
        /// <summary>
        /// The meter's session whose SessionEditPopup is open, so its result can be applied.
        /// </summary>
        private CprSession _sessionInImport;
        /// <summary>
        /// Session picked for removal while SessionDeleteConfirmationPopup is open; cleared by any
        /// answer.
        /// </summary>
        private CprSession _sessionToRemove;
        /// <summary>
        /// True only while a disconnect the user confirmed is running, so a drop reported meanwhile
        /// doesn't open ReconnectPopup.
        /// </summary>
        private bool _isDisconnectingByUser;
        /// <summary>
        /// True from the firmware check until its popup answers; a drop reported in that time is
        /// left to OnFirmwareUpdateClosed.
        /// </summary>
        private bool _isFirmwareUpdateShown;

        //------------------------------------------------------------

        public ConnectPageState PageState
        {
            get => _pageState;
            set
            {
                if (_pageState == value)
                    return;

                _pageState = value;
                // The Is* flags derive from PageState, so each is raised here for the bindings to
                // read again.
                RaisePropertyChanged(nameof(PageState));
                RaisePropertyChanged(nameof(IsTurnedOff));
                RaisePropertyChanged(nameof(IsSearching));
                RaisePropertyChanged(nameof(IsNoCprDevicesFound));
                RaisePropertyChanged(nameof(IsNoSessionsFound));
                RaisePropertyChanged(nameof(IsSessions));
            }
        }

        public bool IsTurnedOff => PageState == ConnectPageState.BluetoothAndLocationTurnedOff;
        public bool IsSearching => PageState == ConnectPageState.Searching;
        public bool IsNoCprDevicesFound => PageState == ConnectPageState.NoCprDevicesFound;
        public bool IsNoSessionsFound => PageState == ConnectPageState.NoSessionsFound;
        public bool IsSessions => PageState == ConnectPageState.Sessions;

        public BleConnectionStatus ConnectionStatus
        {
            get => _connectionStatus;
            set
            {
                if (_connectionStatus == value)
                    return;

                _connectionStatus = value;
                RaisePropertyChanged(nameof(ConnectionStatus));
                RaisePropertyChanged(nameof(IsConnected));
                RaisePropertyChanged(nameof(IsConnecting));
            }
        }

        public bool IsConnected => ConnectionStatus == BleConnectionStatus.Connected;

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (_isScanning == value)
                    return;

                _isScanning = value;
                RaisePropertyChanged(nameof(IsScanning));
            }
        }
        public bool IsConnecting => ConnectionStatus == BleConnectionStatus.Connecting;

        /// <summary>
        /// The manager's own collection, so scan results appear without copying.
        /// </summary>
        public ObservableCollection<BleDevice> Devices => _deviceManager.Devices;

        public ObservableCollection<CprSession> Sessions
        {
            get => _sessions;
            set
            {
                if (Equals(_sessions, value))
                    return;

                _sessions = value;
                RaisePropertyChanged(nameof(Sessions));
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

        public string BatteryLevel
        {
            get => _batteryLevel;
            set
            {
                if (string.Equals(_batteryLevel, value))
                    return;

                _batteryLevel = value;
                RaisePropertyChanged(nameof(BatteryLevel));
            }
        }

        /// <summary>
        /// Raised when the connected meter is lost without the user asking for it.
        /// </summary>
        public event EventHandler ConnectionLost;

        //------------------------------------------------------------

        public ICommand ConnectDeviceCommand => SingleExecutionCommand.FromFunc<BleDevice>(OnConnectDeviceAsync);
        /// <summary>
        /// Each getter call creates a new command object.
        /// </summary>
        public ICommand SearchAgainCommand => SingleExecutionCommand.FromFunc(SearchAsync);
        public ICommand OpenSettingsCommand => SingleExecutionCommand.FromFunc(OnOpenSettingsAsync);
        public ICommand DisconnectCommand => SingleExecutionCommand.FromFunc(OnDisconnectAsync);
        public ICommand DownloadSessionCommand => SingleExecutionCommand.FromFunc<CprSession>(OnDownloadSessionAsync);
        public ICommand DeleteSessionCommand => SingleExecutionCommand.FromFunc<CprSession>(OnDeleteSessionAsync);

        //------------------------------------------------------------

        public ConnectViewModel(
            II18N strings,
            INavigationService navigationService,
            IPlatformService platformService,
            IDeviceManager deviceManager,
            IDataService dataService)
            : base(strings, navigationService, platformService)
        {
            _deviceManager = deviceManager;
            _dataService = dataService;

            // Bluetooth and location messages both only re-evaluate the radio state; their
            // payloads are not used.
            MessagingCenter.Subscribe<App>(this, ApplicationPreferences.IsBluetoothOn, _ => OnRadioStateChanged());
            MessagingCenter.Subscribe<LocationChangedMessage>(this, ApplicationPreferences.LocationChanged, _ => OnRadioStateChanged());
            // Several popups answer with the same "DialogResult" message; the sender type picks
            // the handler.
            MessagingCenter.Subscribe<SessionEditViewModel, bool>(this, "DialogResult", OnSessionEditClosed);
            MessagingCenter.Subscribe<SessionDeleteConfirmationViewModel, DialogResult>(this, "DialogResult", OnSessionDeleteClosed);
            MessagingCenter.Subscribe<DisconnectViewModel, DialogResult>(this, "DialogResult", OnDisconnectClosed);
            MessagingCenter.Subscribe<FirmwareUpdateViewModel, DialogResult>(this, "DialogResult", OnFirmwareUpdateClosed);
            // Any BatteryLowPopup answer is handled as a cancelled firmware update, which clears
            // _isFirmwareUpdateShown.
            MessagingCenter.Subscribe<BatteryLowViewModel, DialogResult>(this, "DialogResult", (_, result) => OnFirmwareUpdateClosed(null, DialogResult.Cancel));
            MessagingCenter.Subscribe<ReconnectViewModel, bool>(this, ApplicationPreferences.ConnectPage, OnReconnectFinished);
            MessagingCenter.Subscribe<FirmwareIssueConnectViewModel>(this, ApplicationPreferences.ConnectPage, OnFirmwareIssueReconnect);
            // When the sessions page or the session details page reports loaded sessions, the list
            // from the meter is checked against them again.
            MessagingCenter.Subscribe<SessionsViewModel>(this, ApplicationPreferences.SessionsLoaded, _ => _dataService.CheckDownloadedSessions(Sessions.ToList()));
            MessagingCenter.Subscribe<SessionDetailsViewModel>(this, ApplicationPreferences.SessionsLoaded, _ => _dataService.CheckDownloadedSessions(Sessions.ToList()));

            // DeviceDisconnected is taken from the concrete DeviceManager; with any other
            // IDeviceManager no lost connection reaches this view model.
            if (_deviceManager is DeviceManager manager)
                manager.DeviceDisconnected += OnDeviceDisconnected;

            // The first scan is posted to the main thread instead of running inside the
            // constructor.
            Device.BeginInvokeOnMainThread(async () => await SearchAsync());
        }

        protected override void Destroy()
        {
            // Each subscription from the constructor is removed with the same sender type and
            // message name, so a destroyed view model gets no more popup answers.
            MessagingCenter.Unsubscribe<App>(this, ApplicationPreferences.IsBluetoothOn);
            MessagingCenter.Unsubscribe<LocationChangedMessage>(this, ApplicationPreferences.LocationChanged);
            MessagingCenter.Unsubscribe<SessionEditViewModel, bool>(this, "DialogResult");
            MessagingCenter.Unsubscribe<SessionDeleteConfirmationViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<DisconnectViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<FirmwareUpdateViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<BatteryLowViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<ReconnectViewModel, bool>(this, ApplicationPreferences.ConnectPage);
            MessagingCenter.Unsubscribe<FirmwareIssueConnectViewModel>(this, ApplicationPreferences.ConnectPage);
            MessagingCenter.Unsubscribe<SessionsViewModel>(this, ApplicationPreferences.SessionsLoaded);
            MessagingCenter.Unsubscribe<SessionDetailsViewModel>(this, ApplicationPreferences.SessionsLoaded);

            if (_deviceManager is DeviceManager manager)
                manager.DeviceDisconnected -= OnDeviceDisconnected;

            base.Destroy();
        }

        //------------------------------------------------------------

        private bool IsRadioOn()
        {
            // Scanning needs both Bluetooth and the location service.
            return Scanner.IsBluetoothOn && PlatformService.IsLocationServiceEnabled();
        }

        private async void OnRadioStateChanged()
        {
            if (!IsRadioOn())
            {
                // A connected meter drops by itself when Bluetooth goes off; that path opens
                // ReconnectPopup, so only the page state changes here.
                if (!IsConnected)
                    PageState = ConnectPageState.BluetoothAndLocationTurnedOff;
                return;
            }

            // A search restarts only when the page was showing the turned-off state; a
            // NoCprDevicesFound page waits for SearchAgainCommand.
            if (!IsConnected && PageState == ConnectPageState.BluetoothAndLocationTurnedOff)
                await SearchAsync();
        }

        /// <summary>
        /// Scans for meters. The found ones are listed while the state is Searching; an empty
        /// scan ends in NoCprDevicesFound.
        /// </summary>
        public async Task SearchAsync()
        {
            // Returns at once while connected or while a scan runs, so overlapping triggers such
            // as radio changes, commands and reconnect failures don't start a second scan.
            if (IsConnected || IsScanning)
                return;

            if (!IsRadioOn())
            {
                PageState = ConnectPageState.BluetoothAndLocationTurnedOff;
                return;
            }

            IsScanning = true;
            PageState = ConnectPageState.Searching;
            try
            {
                var devices = await _deviceManager.RefreshDevicesListAsync(false);
                // A connect started during the scan owns the page state, so this scan's result is
                // dropped.
                if (IsConnected || ConnectionStatus == BleConnectionStatus.Connecting)
                    return;

                // The radio may have gone off during the scan. Found meters keep the Searching
                // state, in which the Devices list is shown; an empty scan shows
                // NoCprDevicesFound.
                if (!IsRadioOn())
                    PageState = ConnectPageState.BluetoothAndLocationTurnedOff;
                else
                    PageState = devices.Any() ? ConnectPageState.Searching : ConnectPageState.NoCprDevicesFound;
            }
            finally
            {
                IsScanning = false;
            }
        }

        private async Task OnOpenSettingsAsync()
        {
            // When Bluetooth is already on, the app's settings page opens instead of the Bluetooth
            // settings.
            if (!Scanner.IsBluetoothOn)
                CrossBleAdapter.Current.OpenSettings();
            else
                PlatformService.OpenAppSettings();
        }

        private async Task OnConnectDeviceAsync(BleDevice bleDevice)
        {
            // Ignored while connected or connecting, so a second tap can't start a parallel
            // connect.
            if (bleDevice == null || IsConnected || IsConnecting)
                return;

            ConnectionStatus = BleConnectionStatus.Connecting;
            bool isConnected;
            try
            {
                // Exceptions count the same as a refused connect.
                isConnected = await _deviceManager.ConnectToDeviceAsync(bleDevice.Device);
            }
            catch (Exception)
            {
                isConnected = false;
            }

            if (!isConnected)
            {
                ConnectionStatus = BleConnectionStatus.ConnectionFailed;
                // The meter shows up but does not connect: it is usually paired elsewhere, which
                // FirmwareIssueConnectPopup explains.
                Preferences.Set(ApplicationPreferences.DeviceName, bleDevice.Name);
                // The manager keeps this device as current even after the failed connect, so
                // OnFirmwareIssueReconnect can retry it through GetDevice.
                await NavigationService.NavigateAsync("FirmwareIssueConnectPopup", useModalNavigation: true, animated: false);
                return;
            }

            // Sessions are loaded before the firmware check, so the list is already in place under
            // any update popup.
            await OnConnectedAsync();
            await CheckFirmwareAsync();
        }

        /// <summary>
        /// A meter with older application firmware than the app's newest package is offered the
        /// update, unless its battery is low.
        /// </summary>
        private async Task CheckFirmwareAsync()
        {
            // Newest version among the app's firmware packages; an empty or unparseable stored
            // version means no offer. E.g. a meter on 2.1.0 with 2.3.0 available is offered the
            // update.
            var latest = Zalrevel.Ble.Firmware.CprMeters.Packages.Latest.Max(i => i.Version);
            if (!Version.TryParse(Preferences.Get(ApplicationPreferences.FirmwareVersion, string.Empty), out var current)
                || current >= latest)
                return;

            // BatteryLowPopup answers like a cancelled update.
            _isFirmwareUpdateShown = true;
            // A battery level missing from Preferences reads as 0.0 and counts as low; e.g. 25%
            // shows BatteryLowPopup, while 30% goes on to the update.
            if (Preferences.Get(ApplicationPreferences.BatteryLevelPercent, 0.0) < LowBatteryLevelPercent)
            {
                await NavigationService.NavigateAsync("BatteryLowPopup", useModalNavigation: true, animated: false);
                return;
            }

            await NavigationService.NavigateAsync("FirmwareUpdatePopup", useModalNavigation: true, animated: false);
        }

        /// <summary>
        /// Ok: the meter was updated and connected again, so its figures are read anew. Connect:
        /// the user asks for the connection again. A meter that can't be reached is a lost connection.
        /// </summary>
        private async void OnFirmwareUpdateClosed(FirmwareUpdateViewModel viewModel, DialogResult result)
        {
            // Cleared first so that OnDeviceDisconnected, called below, gets past its guard.
            _isFirmwareUpdateShown = false;
            var device = _deviceManager.GetDevice();
            if (result != DialogResult.Ok && result != DialogResult.Connect)
            {
                // A connection lost while the update was shown is handled now.
                if (device != null && !device.IsConnected)
                    OnDeviceDisconnected(this, EventArgs.Empty);
                return;
            }

            // ConnectToDeviceAsync writes fresh preferences, which OnConnectedAsync then shows; a
            // missing device or failed connect takes the lost-connection path, which still needs
            // IsConnected to be true.
            if (device != null && await _deviceManager.ConnectToDeviceAsync(device))
                await OnConnectedAsync();
            else
                OnDeviceDisconnected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the connected meter and reads the sessions stored on it.
        /// </summary>
        private async Task OnConnectedAsync()
        {
            ConnectionStatus = BleConnectionStatus.Connected;
            // Name and battery come from the preferences ConnectToDeviceAsync has just written;
            // e.g. a battery of 87.6 shows as "88%".
            DeviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);
            BatteryLevel = $"{Preferences.Get(ApplicationPreferences.BatteryLevelPercent, 0.0):0}%";

            await LoadSessionsAsync();
        }

        private async Task LoadSessionsAsync()
        {
            List<CprSession> sessions;
            try
            {
                // Any exception while reading gives an empty list instead.
                sessions = await _deviceManager.GetSimpleDataSessions(_deviceManager.GetDevice());
            }
            catch (Exception)
            {
                sessions = new List<CprSession>();
            }

            // Sessions takes the data service's result built from the meter's list; the downloaded
            // check runs on that meter list.
            Sessions = _dataService.GetLatestUISessions(sessions);
            _dataService.CheckDownloadedSessions(sessions);
            UpdateSessionsState();
        }

        private void UpdateSessionsState()
        {
            // A disconnect during loading leaves the page state to the search.
            if (!IsConnected)
                return;

            PageState = Sessions.Any() ? ConnectPageState.Sessions : ConnectPageState.NoSessionsFound;
        }

        private async Task OnDownloadSessionAsync(CprSession session)
        {
            // Only one import at a time, and only for a session in the Download state, so repeated
            // taps don't open a second SessionEditPopup.
            if (session == null || !IsConnected || _sessionInImport != null || session.SessionState != SessionState.Download)
                return;

            _sessionInImport = session;
            // Importing marks the row while the popup is open; OnSessionEditClosed sets it back to
            // Download.
            session.SessionState = SessionState.Importing;
            Preferences.Set(ApplicationPreferences.IsEditionSessionMode, false);
            // The positional arguments open the popup modally and without animation.
            await NavigationService.NavigateAsync("SessionEditPopup",
                new NavigationParameters { { "Session", session } }, true, false);
        }

        /// <summary>
        /// SessionEditViewModel reads the full session from the meter and stores it before it
        /// sends true; false is a cancel.
        /// </summary>
        private void OnSessionEditClosed(SessionEditViewModel viewModel, bool isSaved)
        {
            var session = _sessionInImport;
            // Cleared before any check, so a later answer can't apply to this session again.
            _sessionInImport = null;
            if (session == null)
                return;

            // Back to Download whether saved or cancelled.
            session.SessionState = SessionState.Download;
            if (isSaved)
            {
                _dataService.CheckDownloadedSessions(Sessions.ToList());
                // This view model listens for SessionsLoaded only from SessionsViewModel and
                // SessionDetailsViewModel, so its own message doesn't come back to it.
                MessagingCenter.Send(this, ApplicationPreferences.SessionsLoaded);
            }
        }

        private async Task OnDeleteSessionAsync(CprSession session)
        {
            if (session == null || !IsConnected)
                return;

            _sessionToRemove = session;
            // Removal waits for the popup's answer in OnSessionDeleteClosed.
            await NavigationService.NavigateAsync("SessionDeleteConfirmationPopup",
                new NavigationParameters { { "Session", session } }, true, false);
        }

        private async void OnSessionDeleteClosed(SessionDeleteConfirmationViewModel viewModel, DialogResult result)
        {
            var session = _sessionToRemove;
            // Cleared on every answer, so a cancelled confirmation leaves no session pending.
            _sessionToRemove = null;
            if (session == null || result != DialogResult.Ok || !IsConnected)
                return;

            // RemoveSession takes a BleDevice, so the current device is wrapped. The row leaves
            // the list only when the meter reports success, and UpdateSessionsState switches to
            // NoSessionsFound after the last one.
            var isRemoved = await _deviceManager.RemoveSession(new BleDevice(_deviceManager.GetDevice()), session.EpisodeFolderName);
            if (isRemoved)
            {
                Sessions.Remove(session);
                UpdateSessionsState();
            }
        }

        private async Task OnDisconnectAsync()
        {
            if (!IsConnected)
                return;

            // The disconnect happens only after DisconnectPopup answers Yes, in
            // OnDisconnectClosed.
            await NavigationService.NavigateAsync("DisconnectPopup", useModalNavigation: true, animated: false);
        }

        private async void OnDisconnectClosed(DisconnectViewModel viewModel, DialogResult result)
        {
            if (result != DialogResult.Yes)
                return;

            // Set across the disconnect so a ConnectionLost raised during it doesn't open
            // ReconnectPopup.
            _isDisconnectingByUser = true;
            try
            {
                await _deviceManager.DisconnectAsync(_deviceManager.GetDevice());
            }
            finally
            {
                _isDisconnectingByUser = false;
            }

            // Reset comes before the search because SearchAsync returns at once while IsConnected
            // holds.
            ResetConnection();
            await SearchAsync();
        }

        private void ResetConnection()
        {
            // Clearing the pending import lets a new download start after reconnecting even if
            // SessionEditPopup never answered.
            _sessionInImport = null;
            ConnectionStatus = BleConnectionStatus.Disconnected;
            Sessions = new ObservableCollection<CprSession>();
            DeviceName = string.Empty;
            BatteryLevel = string.Empty;
        }

        private void OnDeviceDisconnected(object sender, EventArgs e)
        {
            // Posted to the main thread because the handler changes bound properties and
            // navigates.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The firmware update reconnects the meter by itself.
                if (_isDisconnectingByUser || _isFirmwareUpdateShown || !IsConnected || App.IsReconnectPopupShowed)
                    return;

                // Reached only for an unexpected drop of a connected meter with no ReconnectPopup
                // open; the status changes before ConnectionLost is raised, so listeners already
                // see IsConnected as false.
                ConnectionStatus = BleConnectionStatus.Disconnected;
                ConnectionLost?.Invoke(this, EventArgs.Empty);
                // Lets a popup that closes on the lost connection leave before ReconnectPopup
                // goes on top of the modal stack.
                await Task.Delay(50);
                // Set before navigating, so a second drop report during the navigation is ignored.
                App.IsReconnectPopupShowed = true;
                await NavigationService.NavigateAsync("ReconnectPopup", useModalNavigation: true, animated: false);
            });
        }

        private async void OnReconnectFinished(ReconnectViewModel viewModel, bool isReconnected)
        {
            if (isReconnected)
            {
                // On success the name, battery and sessions are read again;
                // App.IsReconnectPopupShowed is left unchanged here.
                await OnConnectedAsync();
                return;
            }

            // Back or the third failed attempt: the meter is given up and the search starts over.
            App.IsReconnectPopupShowed = false;
            ResetConnection();
            await SearchAsync();
        }

        private async void OnFirmwareIssueReconnect(FirmwareIssueConnectViewModel viewModel)
        {
            var device = _deviceManager.GetDevice();
            // Retries the device that DeviceManager kept current after the failed connect in
            // OnConnectDeviceAsync.
            ConnectionStatus = BleConnectionStatus.Connecting;
            var isConnected = device != null && await _deviceManager.ConnectToDeviceAsync(device);
            if (!isConnected)
            {
                ConnectionStatus = BleConnectionStatus.ConnectionFailed;
                // ConnectionFailed is not Connected, so SearchAsync goes ahead with a fresh scan.
                await SearchAsync();
                return;
            }

            await OnConnectedAsync();
        }
    }
}

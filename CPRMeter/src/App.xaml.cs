using System;
using System.Reflection;
using CPRMeter.Constants;
using CPRMeter.Pages;
using CPRMeter.Pages.Popups;
using CPRMeter.Services;
using CPRMeter.Services.DebugImport;
using CPRMeter.Services.Interfaces;
using CPRMeter.Services.Network;
using CPRMeter.ViewModels;
using CPRMeter.ViewModels.Popups;
using DryIoc;
using I18NPortable;
using Plugin.BluetoothLE;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter
{
    /// <summary>
    /// Prism bootstrap: registrations, the start sequence and the app-wide state the platform
    /// heads and popups share.
    /// </summary>
    public partial class App : PrismApplication
    {
        private static Thickness _safeAreaInsets;
        private IDisposable _bluetoothStatusSubscription;

        /// <summary>
        /// Setting it tells every BasePage (they listen for "SafeAreaInsets" sent as
        /// PrismApplicationBase) to lay its content out again.
        /// </summary>
        public static Thickness SafeAreaInsets
        {
            get => _safeAreaInsets;
            set
            {
                if (_safeAreaInsets == value)
                    return;

                _safeAreaInsets = value;
                if (Current is PrismApplicationBase app)
                    MessagingCenter.Send<PrismApplicationBase>(app, "SafeAreaInsets");
            }
        }

        /// <summary>
        /// The DryIoc container itself (not Prism's wrapper), so DryIoc's own Resolve works on it.
        /// </summary>
        public static IContainer AppContainer { get; private set; }

        public static bool IsReconnectPopupShowed { get; set; }

        public App(IPlatformInitializer initializer)
            : base(initializer)
        {
        }

        protected override async void OnInitialized()
        {
            // Prism calls this from its constructor, before the App constructor body runs.
            InitializeComponent();

            AppContainer = Container.GetContainer();

            I18N.Current.Init(typeof(App).GetTypeInfo().Assembly);
            I18N.Current.Locale = "en";

            Preferences.Set(ApplicationPreferences.LaunchAppTime, DateTimeOffset.Now.ToUnixTimeMilliseconds());
            AnalyticService.Configure();
            AnalyticService.TrackApplicationOpenEvent();

            _bluetoothStatusSubscription = CrossBleAdapter.Current.WhenStatusChanged()
                .Subscribe(status => Device.BeginInvokeOnMainThread(
                    () => MessagingCenter.Send(this, ApplicationPreferences.IsBluetoothOn)));

            var dataService = Container.Resolve<IDataService>();
            try
            {
                // Sessions kept by the earlier SQLite version of the app move to the current store
                // once; the migration marks itself done and keeps the old file.
                if (dataService.IsSQLiteDBExist())
                    dataService.MigrateSQLiteDBToRealm();
            }
            catch (Exception)
            {
                // A damaged legacy database must not stop the app from starting.
            }

            await NavigationService.NavigateAsync("/NavigationPage/MainPage");

            if (await dataService.IsNewAppVersionAvailable())
                await NavigationService.NavigateAsync("UpdateNewAppVersionPopup", useModalNavigation: true, animated: false);

            if (!Preferences.Get(ApplicationPreferences.IsPermissionPopupShowed, false))
                await NavigationService.NavigateAsync("CollectDataPopup", useModalNavigation: true, animated: false);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<II18N>(I18N.Current);
            containerRegistry.RegisterSingleton<IDataService, DataService>();
            containerRegistry.RegisterSingleton<IDeviceManager, DeviceManager>();
            containerRegistry.RegisterSingleton<IStorageManager, StorageManager>();
            containerRegistry.RegisterSingleton<IParsingService, ParsingService>();
            containerRegistry.RegisterSingleton<IDebugService, DebugService>();
            containerRegistry.RegisterSingleton<IApiService, ApiService>();
            containerRegistry.RegisterSingleton<IDownloadService, DownloadService>();

            containerRegistry.RegisterForNavigation<NavigationPage>("NavigationPage");
            containerRegistry.RegisterForNavigation<MainPage>("MainPage");
            containerRegistry.RegisterForNavigation<SessionDetailsPage, SessionDetailsViewModel>("SessionDetailsPage");
            containerRegistry.RegisterForNavigation<TimelinePage, TimelineViewModel>("TimelinePage");

            containerRegistry.RegisterForNavigation<BatteryLowPopup, BatteryLowViewModel>("BatteryLowPopup");
            containerRegistry.RegisterForNavigation<BeCarefulPopup, BeCarefulViewModel>("BeCarefulPopup");
            containerRegistry.RegisterForNavigation<CollectDataPopup, CollectDataViewModel>("CollectDataPopup");
            containerRegistry.RegisterForNavigation<DeleteConfirmationPopup, DeleteConfirmationViewModel>("DeleteConfirmationPopup");
            containerRegistry.RegisterForNavigation<DisconnectPopup, DisconnectViewModel>("DisconnectPopup");
            containerRegistry.RegisterForNavigation<FirmwareIssueConnectPopup, FirmwareIssueConnectViewModel>("FirmwareIssueConnectPopup");
            containerRegistry.RegisterForNavigation<FirmwareUpdatePopup, FirmwareUpdateViewModel>("FirmwareUpdatePopup");
            containerRegistry.RegisterForNavigation<PasswordPopup, PasswordPopupViewModel>("PasswordPopup");
            containerRegistry.RegisterForNavigation<PermissionsPopup, PermissionsViewModel>("PermissionsPopup");
            containerRegistry.RegisterForNavigation<ReconnectPopup, ReconnectViewModel>("ReconnectPopup");
            containerRegistry.RegisterForNavigation<SessionDeleteConfirmationPopup, SessionDeleteConfirmationViewModel>("SessionDeleteConfirmationPopup");
            containerRegistry.RegisterForNavigation<SessionEditPopup, SessionEditViewModel>("SessionEditPopup");
            containerRegistry.RegisterForNavigation<SimplePopup, SimpleViewModel>("SimplePopup");
            containerRegistry.RegisterForNavigation<UpdateNewAppVersionPopup, UpdateNewAppVersionViewModel>("UpdateNewAppVersionPopup");

            // The tab views of MainPage are not navigated to; their view models are resolved
            // from the container when MainPage builds its tabs.
            containerRegistry.Register<ConnectViewModel>();
            containerRegistry.Register<SessionsViewModel>();
            containerRegistry.Register<HelpViewModel>();
        }
    }
}

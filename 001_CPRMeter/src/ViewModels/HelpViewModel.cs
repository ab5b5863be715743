using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Constants;
using CPRMeter.Helpers;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.ViewModels
{
    /// <summary>
    /// Help tab: the help site, the data-protection and analytics settings, and the way back into
    /// an export the password popup sent here (from the sessions tab or from session details).
    /// </summary>
    public class HelpViewModel : BaseViewModel
    {
        private string _exportOrigin;

        public HelpViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            // The password popup's Cancel sends "HelpPage" with the place the export started from.
            MessagingCenter.Subscribe<SessionsViewModel, string>(this, "HelpPage", OnExportPaused);
            MessagingCenter.Subscribe<SessionDetailsViewModel, string>(this, "HelpPage", OnExportPaused);
            // Back from session details that were reopened from here: the export is still open.
            MessagingCenter.Subscribe<SessionDetailsViewModel>(this, ApplicationPreferences.OpenHelpPageFromSessionDetails,
                sender => OnExportPaused(sender, ApplicationPreferences.OpenHelpPageFromSessionDetails));
            Title = Strings["help"];
        }

        protected override void Destroy()
        {
            MessagingCenter.Unsubscribe<SessionsViewModel, string>(this, "HelpPage");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel, string>(this, "HelpPage");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel>(this, ApplicationPreferences.OpenHelpPageFromSessionDetails);
            base.Destroy();
        }

        public bool IsDataProtectionEnabled
        {
            // Read by PasswordPopupViewModel with the same default.
            get => Preferences.Get(ApplicationPreferences.IsDataProtectionEnabled, true);
            set
            {
                if (IsDataProtectionEnabled == value)
                    return;
                Preferences.Set(ApplicationPreferences.IsDataProtectionEnabled, value);
                RaisePropertyChanged();
            }
        }

        public bool IsAnalyticsEnabled
        {
            get => Preferences.Get(ApplicationPreferences.IsAnalyticsEnable, false);
            set
            {
                if (IsAnalyticsEnabled == value)
                    return;
                Preferences.Set(ApplicationPreferences.IsAnalyticsEnable, value);
                RaisePropertyChanged();
            }
        }

        public bool IsExportPending
        {
            get => _exportOrigin != null;
        }

        public string AppVersion => $"{AppInfo.Name} {AppInfo.Version}";

        public ICommand OpenHelpSiteCommand => SingleExecutionCommand.FromFunc(OnOpenHelpSiteAsync);
        public ICommand ContinueExportCommand => SingleExecutionCommand.FromFunc(OnContinueExportAsync);

        private void OnExportPaused(object sender, string origin)
        {
            _exportOrigin = origin;
            RaisePropertyChanged(nameof(IsExportPending));
        }

        private async Task OnOpenHelpSiteAsync()
        {
            await Launcher.OpenAsync(new Uri(ApplicationPreferences.HelpSiteUrl));
        }

        /// <summary>
        /// "HelpViewModel" asks the main page to go on with the export where it started: the
        /// sessions tab reopens the password popup for the same selection, session details opens
        /// again with the OpenHelpPageFromSessionDetails parameter, which reopens it there.
        /// </summary>
        private Task OnContinueExportAsync()
        {
            _exportOrigin = null;
            RaisePropertyChanged(nameof(IsExportPending));
            MessagingCenter.Send(this, "HelpViewModel");
            return Task.CompletedTask;
        }
    }
}

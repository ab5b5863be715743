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
        private bool _isExportPending;

        public HelpViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            Title = Strings["help"];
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

        /// <summary>
        /// Set by MainPage while an export the password popup sent here waits to go on.
        /// </summary>
        public bool IsExportPending
        {
            get => _isExportPending;
            set
            {
                if (_isExportPending == value)
                    return;
                _isExportPending = value;
                RaisePropertyChanged();
            }
        }

        public string AppVersion => $"{AppInfo.Name} {AppInfo.Version}";

        public ICommand OpenHelpSiteCommand => SingleExecutionCommand.FromFunc(OnOpenHelpSiteAsync);
        public ICommand ContinueExportCommand => SingleExecutionCommand.FromFunc(OnContinueExportAsync);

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
            MessagingCenter.Send(this, "HelpViewModel");
            return Task.CompletedTask;
        }
    }
}

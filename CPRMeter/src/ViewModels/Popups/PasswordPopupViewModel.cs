/*
 * Drives a password popup shown before an export: the constructor reads the data-protection
 * preference, and OnNavigatedTo reads a boolean "Session" parameter. From both it picks
 * PasswordState and whether CanExport starts true. The Password setter opens or closes the export
 * gate as text is typed in the incident-number state. Each of the three commands ends in
 * ClosePopup, which navigates back and then publishes a PasswordResult under the "PasswordResult"
 * MessagingCenter key, so the opener learns the choice only through that message.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Xamarin.Forms;
using I18NPortable;
using Prism.Common;
using ReactiveUI;
using Xamarin.Essentials;
using Zalrevel.Events.Models.Enums;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.Helpers;

namespace CPRMeter.ViewModels.Popups
{
    /// <summary>
    /// Each property setter returns early on an equal value, so repeated identical assignments
    /// raise no change notification.
    /// </summary>
    public class PasswordPopupViewModel : BaseViewModel
    {
        //------------------------------------------------------------

        private readonly bool _isDataProtectionEnabled;
        /// <summary>
        /// Set once in OnNavigatedTo; the Password setter reads it to decide whether typing changes
        /// CanExport.
        /// </summary>
        private PasswordProtectionState _passwordState;
        private bool _isPasswordShowed;
        private bool _hasIncidentNumberAndIsDataProtectionEnabled;
        /// <summary>
        /// OnExport checks this flag. It starts false, so Export does nothing until OnNavigatedTo
        /// or a typed password sets it.
        /// </summary>
        private bool _canExport;
        private string _password;
        
        //------------------------------------------------------------

        public PasswordProtectionState PasswordState
        {
            get => _passwordState;
            set
            {
                if (_passwordState == value)
                    return;

                _passwordState = value;
                RaisePropertyChanged(nameof(PasswordState));
            }
        }

        public bool IsPasswordShowed
        {
            get => _isPasswordShowed;
            set
            {
                if (_isPasswordShowed == value)
                    return;

                _isPasswordShowed = value;
                RaisePropertyChanged(nameof(IsPasswordShowed));
            }
        }

        public bool HasIncidentNumberAndIsDataProtectionEnabled
        {
            get => _hasIncidentNumberAndIsDataProtectionEnabled;
            set
            {
                if (_hasIncidentNumberAndIsDataProtectionEnabled == value)
                    return;

                _hasIncidentNumberAndIsDataProtectionEnabled = value;
                RaisePropertyChanged(nameof(HasIncidentNumberAndIsDataProtectionEnabled));
            }
        }

        public bool CanExport
        {
            get => _canExport;
            set
            {
                if (_canExport == value)
                    return;

                _canExport = value;
                RaisePropertyChanged(nameof(CanExport));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                // Static string.Equals compares ordinally and treats two nulls as equal, so only a
                // real change of text notifies and re-evaluates CanExport.
                if (string.Equals(_password, value))
                    return;

                _password = value;
                RaisePropertyChanged(nameof(Password));

                // With an incident number the export goes only with a password.
                if (PasswordState == PasswordProtectionState.PassProtectionWithIncidentNumber)
                    CanExport = !string.IsNullOrEmpty(value);
            }
        }

        //------------------------------------------------------------
        
        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);
        /// <summary>
        /// These are expression-bodied, so every read of a command property builds a new command
        /// object from its handler.
        /// </summary>
        public ICommand HelpCenterCommand => SingleExecutionCommand.FromFunc(OnHelpCenter);
        public ICommand ExportCommand => SingleExecutionCommand.FromFunc(OnExport);

        //------------------------------------------------------------

        private bool _hasIncidentNumber;
        public bool HasIncidentNumber
        {
            get => _hasIncidentNumber;
            set
            {
                if (_hasIncidentNumber == value)
                    return;

                _hasIncidentNumber = value;
                RaisePropertyChanged(nameof(HasIncidentNumber));
            }
        }

        public PasswordPopupViewModel(
            II18N strings,
            INavigationService navigationService,
            IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            // A missing preference counts as enabled, so when nothing has been saved the
            // PassProtection branch is taken.
            _isDataProtectionEnabled = Preferences.Get(ApplicationPreferences.IsDataProtectionEnabled, true);
            // The appear event is tracked at construction, before any navigation parameters
            // arrive.
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("PasswordPopup"), InteractionType.Appear, null, EventType.Popup, null);
        }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // This is a direct unboxing cast, so the navigation must pass "Session" as a bool; a
            // missing key or a non-bool value makes this line throw.
            HasIncidentNumber = (bool)parameters["Session"];

            // Only the branch with protection off and no incident number sets CanExport here; with
            // an incident number a typed password sets it. With protection on OnExport returns
            // without closing, so only Help or Cancel can close the popup.
            if (!_isDataProtectionEnabled)
            {
                if (HasIncidentNumber)
                {
                    // CanExport stays false here until the Password setter sees text. For example,
                    // typing "x" sets it true, and clearing the field sets it false again.
                    PasswordState = PasswordProtectionState.PassProtectionWithIncidentNumber;

                    return;
                }

                // With no incident number and protection off there is nothing to ask, so export is
                // open at once.
                PasswordState = PasswordProtectionState.Idle;
                CanExport = true;

                return;
            }

            PasswordState = PasswordProtectionState.PassProtection;
        }

        private async Task OnExport()
        {
            if (!CanExport)
                return;
            
            ClosePopup(PasswordResult.Export);
        }

        private async Task OnHelpCenter()
        {
            ClosePopup(PasswordResult.Help);
        }

        private async Task OnCancel()
        {
            ClosePopup(PasswordResult.Cancel);
        }

        /// <summary>
        /// ClosePopup is async void, so its callers continue as soon as GoBackAsync is pending. The
        /// result is sent only after the popup has been popped, so subscribers act on the page
        /// beneath it.
        /// </summary>
        private async void ClosePopup(PasswordResult result)
        {
            await NavigationService.GoBackAsync();

            MessagingCenter.Send(this, "PasswordResult", result);
        }
    }
}

/*
 * Backs a popup confirming deletion of a session. The constructor copies the session name, device
 * name and a deleted-locally flag from Preferences into bindable properties, defaulting to empty
 * text and false when keys are absent, and logs a view event. Delete and Cancel both end in
 * ClosePopup, which navigates back and then broadcasts Ok or Cancel under the "DialogResult"
 * message. Only Cancel logs a selection event.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Zalrevel.Events.Models.Enums;
using Prism.Navigation;
using ReactiveUI;
using DialogResult = CPRMeter.Enums.DialogResult;

namespace CPRMeter.ViewModels.Popups
{
    public class DeleteConfirmationViewModel : BaseViewModel
    {
        private string _sessionName;
        public string SessionName
        {
            get => _sessionName;
            set
            {
                // Each setter compares before assigning so PropertyChanged fires only on a real
                // change, and the string setters use ordinal comparison.
                if (string.Equals(_sessionName, value, StringComparison.Ordinal)) return;
                _sessionName = value;
                this.RaisePropertyChanged(nameof(SessionName));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal)) return;
                _deviceName = value;
                this.RaisePropertyChanged(nameof(DeviceName));
            }
        }

        private bool _isLocalSessionDeleted;
        public bool IsLocalSessionDeleted
        {
            get => _isLocalSessionDeleted;
            set
            {
                if (_isLocalSessionDeleted == value) return;
                _isLocalSessionDeleted = value;
                this.RaisePropertyChanged(nameof(IsLocalSessionDeleted));
            }
        }

        /// <summary>
        /// Each read of these properties builds a fresh command object.
        /// </summary>
        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);
        public ICommand DeleteCommand => SingleExecutionCommand.FromFunc(OnDelete);

        public DeleteConfirmationViewModel(
            II18N strings, 
            INavigationService navigationService,
            IPlatformService platformService) 
            : base(strings, navigationService, platformService)
        {
            // The values are read once here, so later changes to these preferences do not show
            // while the popup is open.
            SessionName = Preferences.Get(ApplicationPreferences.SessionNameAsDate, string.Empty);
            DeviceName = Preferences.Get(ApplicationPreferences.DeviceName, string.Empty);
            IsLocalSessionDeleted = Preferences.Get(ApplicationPreferences.IsLocalSessionDeleted, false);

            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("DeleteConfirmationPopup"), InteractionType.VIEWED);
        }

        private async Task OnDelete()
        {
            // Delete maps to DialogResult.Ok, so subscribers tell it apart from Cancel by the
            // result value alone.
            ClosePopup(DialogResult.Ok);
        }

        private async Task OnCancel()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("DeleteConfirmationPopup"), InteractionType.SELECTED, "Delete Popup is canceled");
            ClosePopup(DialogResult.Cancel);
        }

        private async void ClosePopup(DialogResult result)
        {
            // Awaiting navigation first means the result reaches subscribers only after the popup
            // has been popped.
            await NavigationService.GoBackAsync();
            MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

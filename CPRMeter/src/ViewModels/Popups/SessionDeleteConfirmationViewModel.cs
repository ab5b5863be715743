/*
 * Confirms deleting one CprSession. OnNavigatedTo stores the session passed under "Session".
 * Delete or Cancel then pops the popup and publishes DialogResult.Ok or DialogResult.Cancel on the
 * "DialogResult" key, leaving the deletion itself to whoever listens.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using I18NPortable;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using Zalrevel.Events.Models.Enums;
using CPRMeter.Enums;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.Helpers;

namespace CPRMeter.ViewModels.Popups
{
    public class SessionDeleteConfirmationViewModel : BaseViewModel
    {
        //------------------------------------------------------------

        private CprSession _session;

        //------------------------------------------------------------

        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);
        public ICommand DeleteCommand => SingleExecutionCommand.FromFunc(OnDelete);
        
        public CprSession Session
        {
            get => _session;
            set
            {
                // Uses object.Equals, so reference equality or the type's own equality decides;
                // assigning the same session twice raises no notification.
                if (Equals(_session, value))
                    return;

                _session = value;

                RaisePropertyChanged(nameof(Session));
            }
        }

        //------------------------------------------------------------

        public SessionDeleteConfirmationViewModel(
            II18N strings,
            INavigationService navigationService,
            IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDeleteConfirmationPopup"), InteractionType.Appear, null, EventType.Popup, null);
        }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The lookup is guarded: without the key, Session stays null instead of the cast
            // failing. A value of another type would still make the cast throw.
            if (parameters.ContainsKey("Session"))
                Session = (CprSession) parameters["Session"];
        }

        private async Task OnDelete()
        {
            ClosePopup(DialogResult.Ok);
        }

        private async Task OnCancel()
        {
            ClosePopup(DialogResult.Cancel);
        }
        
        private async void ClosePopup(DialogResult result)
        {
            await NavigationService.GoBackAsync();
            // Sent only after GoBackAsync completes, so the result arrives once the popup is gone.
            Xamarin.Forms.MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

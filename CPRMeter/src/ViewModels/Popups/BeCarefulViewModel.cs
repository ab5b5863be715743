/*
 * Backs a caution popup with Cancel and Continue choices, setting a localized title and logging a
 * view event on creation. Each choice logs its own selection event, broadcasts its DialogResult
 * under the "DialogResult" message and then calls ClosePopup, which logs a close event and
 * navigates back. The broadcast therefore comes before navigation, and each choice produces two
 * analytics events.
 */
using System;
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
using Xamarin.Essentials;
using Xamarin.Forms;
using DialogResult = CPRMeter.Enums.DialogResult;

namespace CPRMeter.ViewModels.Popups
{
    public class BeCarefulViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are rebuilt on every property read, each wrapping its handler through
        /// SingleExecutionCommand.FromFunc.
        /// </summary>
        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancelButton);
        public ICommand ContinueCommand => SingleExecutionCommand.FromFunc(OnContinueButton);

        public BeCarefulViewModel(
            II18N strings, 
            INavigationService navigationService,
            IPlatformService platformService) 
            : base(strings, navigationService, platformService)
        {
            Title = Strings["beCareful"];
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BeCarefulPopup"), InteractionType.VIEWED);
        }

        private async Task OnCancelButton()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BeCarefulPopup"), InteractionType.SELECTED, "Be Careful Popup is canceled");
            MessagingCenter.Send(this, "DialogResult", DialogResult.Cancel);
            ClosePopup(DialogResult.Cancel);
        }

        private async Task OnContinueButton()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BeCarefulPopup"), InteractionType.SELECTED, "Be Careful Popup continue");
            MessagingCenter.Send(this, "DialogResult", DialogResult.Continue);
            ClosePopup(DialogResult.Continue);
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it and the calling handler's task completes
        /// before GoBackAsync finishes.
        /// </summary>
        private async void ClosePopup(DialogResult result)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("BeCarefulPopup"), InteractionType.SELECTED, "Be Careful Popup is closed");
           
            await NavigationService.GoBackAsync();
        }
    }
}

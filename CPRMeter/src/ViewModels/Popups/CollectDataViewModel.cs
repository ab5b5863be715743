/*
 * Backs a yes/no popup about data collection, logging a view event on creation. Both buttons
 * funnel into ClosePopup, which persists that the popup has been shown, navigates back, and only
 * after navigation completes broadcasts the chosen DialogResult under the "DialogResult" message.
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
    public class CollectDataViewModel : BaseViewModel
    {
        public ICommand NoCommand => SingleExecutionCommand.FromFunc(OnNoButton);
        public ICommand YesCommand => SingleExecutionCommand.FromFunc(OnYesButton);

        public CollectDataViewModel(
            II18N strings, 
            INavigationService navigationService,
            IPlatformService platformService) 
            : base(strings, navigationService, platformService)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("CollectDataPopup"), InteractionType.VIEWED);
        }

        private async Task OnNoButton()
        {
            ClosePopup(DialogResult.No);
        }

        private async Task OnYesButton()
        {
            ClosePopup(DialogResult.Yes);
        }

        private async void ClosePopup(DialogResult result)
        {
            // Set for either answer, so the stored flag records that the question was shown, not
            // which choice was made.
            Preferences.Set(ApplicationPreferences.IsPermissionPopupShowed, true);
            await NavigationService.GoBackAsync();
            // Sent after GoBackAsync, so receivers act once the popup is off the navigation stack.
            MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

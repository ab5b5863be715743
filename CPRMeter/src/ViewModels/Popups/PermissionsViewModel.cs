/*
 * Shows a permissions notice whose Next command publishes DialogResult.Next on the "DialogResult"
 * key and then pops the popup.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using Zalrevel.Events.Models.Enums;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Xamarin.Forms;
using CPRMeter.Helpers;

namespace CPRMeter.ViewModels.Popups
{
    public class PermissionsViewModel : BaseViewModel
    {
        /// <summary>
        /// The command is built anew from OnNextButton on every read of this property.
        /// </summary>
        public ICommand NextCommand => SingleExecutionCommand.FromFunc(OnNextButton);

        public PermissionsViewModel(
            II18N strings,
            INavigationService navigationService,
            IPlatformService platformService)
            : base(strings, navigationService, platformService)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("PermissionsPopup"), InteractionType.Appear, null, EventType.Popup, null);
        }

        private async Task OnNextButton()
        {
            // Here the message is sent before navigating back, so subscribers run while the popup
            // is still on the navigation stack.
            MessagingCenter.Send(this, "DialogResult", DialogResult.Next);

            ClosePopup(DialogResult.Next);
        }

        private async void ClosePopup(DialogResult result)
        {
            // Only the navigation back happens here; nothing is published after it.
            await NavigationService.GoBackAsync(); // close popup
        }
    }
}

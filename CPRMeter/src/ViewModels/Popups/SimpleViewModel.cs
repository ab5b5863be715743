/*
 * Backs a one-button message popup. OnNavigatedTo takes the title and description from the
 * "SimplePopup" navigation parameter, and the OK command sends DialogResult.Ok through
 * MessagingCenter before navigating back.
 */
using I18NPortable;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Helpers;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;
using DialogResult = CPRMeter.Enums.DialogResult;
using Tuple = System.Tuple<string, string>;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Enums;

namespace CPRMeter.ViewModels.Popups
{
    public class SimpleViewModel : BaseViewModel
    {
        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                // string.Equals with no comparison argument compares ordinally, so only identical
                // text skips the notification.
                if (string.Equals(_description, value))
                {
                    return;
                }
                _description = value;
                RaisePropertyChanged();
            }
        }
        
        public ICommand OkCommand => SingleExecutionCommand.FromFunc(OnClickOkButton);

        public SimpleViewModel(II18N strings, INavigationService navigationService,
            IPlatformService platformService) : base(strings, navigationService, platformService)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SimplePopup"), 
                InteractionType.RequestFulfilled, null, EventType.Info);
        }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The parameter must be a Tuple<string, string>; Item1 becomes Title and Item2 becomes
            // Description.
            var tuple = (Tuple)parameters["SimplePopup"];
            Title = tuple.Item1;
            Description = tuple.Item2;
        }

        private async Task OnClickOkButton()
        {
            // The result is sent before GoBackAsync, so listeners receive it before the navigation
            // back starts.
            MessagingCenter.Send(this, "DialogResult", DialogResult.Ok);
            await NavigationService.GoBackAsync();
        }
    }
}

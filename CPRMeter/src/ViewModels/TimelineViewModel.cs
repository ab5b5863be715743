using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Constants;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Prism.Navigation;
using Xamarin.Essentials;

namespace CPRMeter.ViewModels
{
    /// <summary>
    /// Timeline of one session's compressions. The page reads SessionModel as soon as this becomes
    /// its BindingContext, before the navigation parameters arrive, so the stored session named by
    /// CurrentSessionId is loaded here first; a "Session" parameter (a session that is only shown,
    /// not stored) replaces it.
    /// </summary>
    public class TimelineViewModel : BaseViewModel
    {
        private CprSession _sessionModel;

        public TimelineViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService,
            IDataService dataService)
            : base(strings, navigationService, platformService)
        {
            var sessionId = Preferences.Get(ApplicationPreferences.CurrentSessionId, string.Empty);
            SessionModel = dataService.GetSessions(false).FirstOrDefault(i => i.Id == sessionId);
            Title = Strings["timeline"];
        }

        public CprSession SessionModel
        {
            get => _sessionModel;
            private set
            {
                if (Equals(_sessionModel, value))
                    return;
                _sessionModel = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Where the limit bands sit on the charts, from AppConstants.Timeline.
        /// </summary>
        public double RateChartUpperMaskYValue => AppConstants.Timeline.UpperCompressionRateChart;

        public double RateChartLowerMaskYValue => AppConstants.Timeline.LowerCompressionRateChart;

        public double CompressionsChartLowerMaskYValue => AppConstants.Timeline.LowerCompressionsChart;

        public ICommand GoBackCommand => SingleExecutionCommand.FromFunc(OnGoBackAsync);

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("Session") && parameters["Session"] is CprSession session && session.Id != SessionModel?.Id)
            {
                SessionModel = session;
            }
        }

        private async Task OnGoBackAsync()
        {
            await NavigationService.GoBackAsync();
        }
    }
}

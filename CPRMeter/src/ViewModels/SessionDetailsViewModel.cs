/*
 * Shows the details of one stored CPR session and runs the actions on it: going back, opening its
 * timeline, editing, deleting and sharing. On navigation it picks the session, usually by the id
 * stored in preferences. It then fills display properties from that session: localized labels, the
 * good-rate text, and the compression, pause and longest-pause times. Delete and share go through
 * modal popups whose answers come back over MessagingCenter; the subscriptions are made in the
 * constructor and dropped in Destroy. Preferences carry state between pages, such as the current
 * session id, the tab to show and the help-page flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.ViewModels.Popups;
using I18NPortable;
using Zalrevel.Events.Models.Enums;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.ViewModels
{
    public class SessionDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of stored sessions, looked up by id, and the target for removal and for export
        /// with a password.
        /// </summary>
        private readonly IDataService _dataService;

        private CprSession _session;
        private string _incidentNumber;
        private string _sessionType;
        private string _surfaceType;
        private string _deviceName;
        /// <summary>
        /// Holds GoodRate as text from its ToString; no percent sign is added here.
        /// </summary>
        private string _goodRateToPercentage;
        private TimeSpan _sessionTime;
        private TimeSpan _compressionTime;
        private TimeSpan _pauseTime;
        /// <summary>
        /// Longest pause in whole seconds after rounding, or 0 when the session has no pauses.
        /// </summary>
        private int _longestPauseDuration;

        /// <summary>
        /// Each property setter below returns early when the value is unchanged, so
        /// RaisePropertyChanged fires only on a real change; strings are compared ordinally, that
        /// is, case-sensitively.
        /// </summary>
        public CprSession Session
        {
            get => _session;
            set
            {
                if (Equals(_session, value))
                    return;
                _session = value;
                RaisePropertyChanged();
            }
        }

        public string IncidentNumber
        {
            get => _incidentNumber;
            set
            {
                if (string.Equals(_incidentNumber, value, StringComparison.Ordinal))
                    return;
                _incidentNumber = value;
                RaisePropertyChanged();
            }
        }

        public string SessionType
        {
            get => _sessionType;
            set
            {
                if (string.Equals(_sessionType, value, StringComparison.Ordinal))
                    return;
                _sessionType = value;
                RaisePropertyChanged();
            }
        }

        public string SurfaceType
        {
            get => _surfaceType;
            set
            {
                if (string.Equals(_surfaceType, value, StringComparison.Ordinal))
                    return;
                _surfaceType = value;
                RaisePropertyChanged();
            }
        }

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                if (string.Equals(_deviceName, value, StringComparison.Ordinal))
                    return;
                _deviceName = value;
                RaisePropertyChanged();
            }
        }

        public string GoodRateToPercentage
        {
            get => _goodRateToPercentage;
            set
            {
                if (string.Equals(_goodRateToPercentage, value, StringComparison.Ordinal))
                    return;
                _goodRateToPercentage = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan SessionTime
        {
            get => _sessionTime;
            set
            {
                if (TimeSpan.Equals(_sessionTime, value))
                    return;
                _sessionTime = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan CompressionTime
        {
            get => _compressionTime;
            set
            {
                if (TimeSpan.Equals(_compressionTime, value))
                    return;
                _compressionTime = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan PauseTime
        {
            get => _pauseTime;
            set
            {
                if (TimeSpan.Equals(_pauseTime, value))
                    return;
                _pauseTime = value;
                RaisePropertyChanged();
            }
        }

        public int LongestPauseDuration
        {
            get => _longestPauseDuration;
            set
            {
                if (_longestPauseDuration == value)
                    return;
                _longestPauseDuration = value;
                RaisePropertyChanged();
            }
        }

        public ICommand GoBackCommand => SingleExecutionCommand.FromFunc(OnGoBackAsync);
        public ICommand OpenTimelinePageCommand => SingleExecutionCommand.FromFunc(OnOpenTimelinePageAsync);
        public ICommand EditSessionCommand => SingleExecutionCommand.FromFunc(OnEditSessionAsync);
        public ICommand DeleteSessionCommand => SingleExecutionCommand.FromFunc(OnDeleteSessionAsync);
        public ICommand ShareSessionCommand => SingleExecutionCommand.FromFunc(OnShareSessionAsync);

        public SessionDetailsViewModel(II18N strings, INavigationService navigationService,
            IPlatformService platformService, IDataService dataService)
            : base(strings, navigationService, platformService)
        {
            _dataService = dataService;
            // Popup results arrive as messages rather than return values, so these handlers run
            // whenever a matching sender publishes, for as long as this instance stays subscribed.
            MessagingCenter.Subscribe<PasswordPopupViewModel, PasswordResult>(this, "PasswordResult", HandlePopupButtons);
            MessagingCenter.Subscribe<DeleteConfirmationViewModel, DialogResult>(this, "DialogResult",
                OnDeleteDialogClosed);
            // This and the delete subscription both listen for "DialogResult", but MessagingCenter
            // also matches the sender type. A DeleteConfirmationViewModel result goes to
            // OnDeleteDialogClosed and a BeCarefulViewModel result goes to OnExport.
            MessagingCenter.Subscribe<BeCarefulViewModel, DialogResult>(this, "DialogResult", OnExport);

            Title = Strings["session"];
        }
        protected override void Destroy()
        {
            // Removes exactly the three sender/message pairs added in the constructor, so the
            // handlers stop running against this destroyed instance.
            MessagingCenter.Unsubscribe<PasswordPopupViewModel, PasswordResult>(this, "PasswordResult");
            MessagingCenter.Unsubscribe<DeleteConfirmationViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<BeCarefulViewModel, DialogResult>(this, "DialogResult");
            base.Destroy();
        }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Return path from the Help page: the session is reloaded by the stored id and the
            // password popup is opened again, as after Continue in the warning popup.
            if (parameters.ContainsKey(ApplicationPreferences.OpenHelpPageFromSessionDetails))
            {
                var sessionId = Preferences.Get(ApplicationPreferences.CurrentSessionId, string.Empty);
                Session = _dataService.GetSessions(false).FirstOrDefault(i => i.Id == sessionId);
                // True only for a non-training session with a non-blank incident number; a
                // clinical session whose number is only spaces gives false, and a training session
                // gives false whatever its number.
                var attachedIncident = !string.IsNullOrWhiteSpace(Session.IncidentNumber);
                if (Session.SessionType == CprSessionType.Training)
                {
                    attachedIncident = false;
                }

                var navParameters = new NavigationParameters
                {
                    {
                        "Session", attachedIncident
                    }
                };

                // Posts the navigation to the main thread, where UI navigation has to run.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await NavigationService.NavigateAsync("PasswordPopup", navParameters, true, false);
                });
            }
            else if (parameters.ContainsKey("Session"))
            {
                var sessionId = Preferences.Get(ApplicationPreferences.CurrentSessionId, string.Empty);
                var session = _dataService.GetSessions(false).FirstOrDefault(i => i.Id == sessionId);
                // A session found under CurrentSessionId takes priority; the object passed in the
                // parameters is used only when no stored session has that id.
                Session = session ?? (CprSession)parameters["Session"];
                if (Session.SessionType == CprSessionType.Training)
                {
                    IncidentNumber = string.Empty;
                }
                else
                {
                    IncidentNumber = Session.IncidentNumber;
                }
            }
            else
            {

                // Default path: the session comes only from the data service, by the stored id.
                var sessionId = Preferences.Get(ApplicationPreferences.CurrentSessionId, string.Empty);
                Session = _dataService.GetSessions(false).FirstOrDefault(i => i.Id == sessionId);

                if (Session.SessionType == CprSessionType.Training)
                {
                    IncidentNumber = string.Empty;
                }
                else
                {
                    IncidentNumber = Session.IncidentNumber;
                }
            }

            // One of the branches above must set Session before these calls, because all three
            // read from it.
            GoodRateToPercentage = Session.GoodRate.ToString();
            SetCompressionFractionData();
            SetLabels();
            base.OnNavigatedTo(parameters);
        }

        private void SetLabels()
        {
            // Only the second space-separated word of the device name is kept and shown after the
            // localized "cprMeter" label; a single-word name is shown whole.
            var parts = Session.DeviceName.Split(' ');

            // Example: "Meter 12AB" shows the label plus " 12AB"; "Meter" alone shows the label
            // plus " Meter".
            DeviceName = Strings["cprMeter"] + " " + (parts.ElementAtOrDefault(1) ?? Session.DeviceName);

            // Session types other than Clinical and Training, and surface types other than Firm
            // and Soft, match no case and leave the previous label in place.
            switch (Session.SessionType)
            {
                case CprSessionType.Clinical:
                    SessionType = Strings["clinical_session"];
                    break;
                case CprSessionType.Training:
                    SessionType = Strings["training_session"];
                    break;
            }

            switch (Session.SurfaceType)
            {
                case Enums.SurfaceType.Firm:
                    SurfaceType = Strings["firm_surface"];
                    break;
                case Enums.SurfaceType.Soft:
                    SurfaceType = Strings["soft_surface"];
                    break;
            }
        }

        private void SetCompressionFractionData()
        {
            SessionTime = Session.DurationTime;

            // When pauses are recorded, compression and pause times come from the session's
            // millisecond totals. Otherwise the whole duration counts as compression and pause
            // time is zero.
            if (Session.Pauses.Count > 0)
            {
                CompressionTime = TimeSpan.FromMilliseconds(Session.CompressionTime);
                PauseTime = TimeSpan.FromMilliseconds(Session.PauseTime);

                // The longest pause is added to DateTime.MinValue, which is tick 0, so the
                // resulting ticks equal the pause length. Math.Round's default to-even rule then
                // gives whole seconds: 12600 ms gives 13 and 12500 ms gives 12.
                var maxPauseMs = Session.Pauses.Max(i => i.InactivityDuration);
                var dateTime = DateTime.MinValue;
                var pauseDateTime = dateTime.AddMilliseconds(maxPauseMs);
                LongestPauseDuration = (int)Math.Round(TimeSpan.FromTicks(pauseDateTime.Ticks).TotalSeconds, 0);
            }
            else
            {
                PauseTime = TimeSpan.FromMilliseconds(0);
                CompressionTime = Session.DurationTime;
                LongestPauseDuration = 0;
            }
        }
        private async Task OnGoBackAsync()
        {
            // Every command handler logs a touch event for this page before acting.
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDetailsPage"), InteractionType.Touch, "Go back", Zalrevel.Events.Models.Enums.EventType.Pattern);

            // The help-page flag is cleared before leaving, so the next back press takes the
            // normal path; this path returns to the root instead of one page back.
            if (Preferences.Get(ApplicationPreferences.OpenHelpPageFromSessionDetails, false))
            {
                Preferences.Set(ApplicationPreferences.OpenHelpPageFromSessionDetails, false);
                MessagingCenter.Send(this, ApplicationPreferences.OpenHelpPageFromSessionDetails);
                await NavigationService.GoBackToRootAsync();
            }
            else
            {
                // The Sessions tab is what this page stores before returning to the session list.
                // The Cancel path stores the Help tab.
                Preferences.Set(ApplicationPreferences.PageIndex, (int) PagesIndex.Sessions);
                MessagingCenter.Send(this, "SessionDetailsViewModel");
                await NavigationService.GoBackAsync();
            }
        }

        private async Task OnEditSessionAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDetailsPage"), InteractionType.Touch, "Edit Session", Zalrevel.Events.Models.Enums.EventType.Pattern);
            // The edition flag is stored before the modal popup is pushed, and this page never
            // clears it.
            Preferences.Set(ApplicationPreferences.IsEditionSessionMode, true);
            await NavigationService.NavigateAsync("SessionEditPopup", useModalNavigation: true, animated: false);
            
        }

        private async Task OnOpenTimelinePageAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDetailsPage"), InteractionType.Touch, "Open Timeline", Zalrevel.Events.Models.Enums.EventType.Pattern);

            // Stores the id because OnNavigatedTo looks the session up by CurrentSessionId when
            // the app comes back to this page.
            Preferences.Set(ApplicationPreferences.CurrentSessionId, Session.Id);
            await NavigationService.NavigateAsync("TimelinePage", ("Session", Session));
        }

        private async Task OnDeleteSessionAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDetailsPage"), InteractionType.Touch, "Delete Session", Zalrevel.Events.Models.Enums.EventType.Pattern);

            // The deleted flag and the start time, formatted as "dd MMM yyyy HH:mm", are stored
            // before the confirmation popup opens. The removal itself waits for Ok in
            // OnDeleteDialogClosed.
            Preferences.Set(ApplicationPreferences.IsLocalSessionDeleted, true);
            Preferences.Set(ApplicationPreferences.SessionNameAsDate,
                Session.SessionStartDateTime.ToString("dd MMM yyyy HH:mm"));
            await NavigationService.NavigateAsync("DeleteConfirmationPopup", useModalNavigation: true,
                animated: false);
        }

        private void OnExport(object sender, DialogResult result)
        {
            // Only Continue from the warning popup moves on to the password popup; any other
            // result ends sharing here. The parameter is the same attached-incident flag that
            // OnNavigatedTo builds.
            if (result == DialogResult.Continue)
            {
                var attachedIncident = !string.IsNullOrWhiteSpace(Session.IncidentNumber);
                if (Session.SessionType == CprSessionType.Training)
                {
                    attachedIncident = false;
                }

                var navParameters = new NavigationParameters
                {
                    {
                        "Session", attachedIncident
                    }
                };

                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await NavigationService.NavigateAsync("PasswordPopup", navParameters, true, false);
                });
            }
        }

        private async void OnDeleteDialogClosed(object sender, DialogResult result)
        {
            // Only Ok deletes. The session is removed before any message is sent or navigation
            // starts, and Session.Id stays readable afterwards because this instance still holds
            // the object.
            if (result == DialogResult.Ok)
            {
                _dataService.RemoveSessionByID(Session.Id);
                Preferences.Set(ApplicationPreferences.PageIndex, (int) PagesIndex.Sessions);
                MessagingCenter.Send(this, ApplicationPreferences.SessionsLoaded);
                // Sent with this class as sender, so it cannot reach this class's own
                // "DialogResult" subscriptions, which filter on the popup view model types.
                MessagingCenter.Send(this, "DialogResult", Session.Id);
                MessagingCenter.Send(this, "SessionDetailsViewModel");
                await NavigationService.GoBackToRootAsync();
            }
        }

        private async Task OnShareSessionAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionDetailsPage"), InteractionType.Touch, "Share Session", Zalrevel.Events.Models.Enums.EventType.Pattern);
            // Sharing starts at the warning popup, and its result arrives in OnExport.
            await NavigationService.NavigateAsync("BeCarefulPopup", useModalNavigation: true,
                animated: false);
        }

        private async void HandlePopupButtons(PasswordPopupViewModel viewModel, PasswordResult answerAsEnum)
        {
            switch (answerAsEnum)
            {
                // Exports a model holding only this session, with the password typed in the popup.
                case PasswordResult.Export:

                    var exportModel = new TrainingSessionDataModel
                    {
                        Sessions = new ObservableCollection<CprSession> { Session }
                    };

                    await _dataService.ExportDataAsync(viewModel.Password, exportModel);
                    break;

                // Stores the Help tab and sends "HelpPage" carrying the
                // OpenHelpPageFromSessionDetails key. That is the key whose presence in navigation
                // parameters makes OnNavigatedTo reopen this password popup. Other results do
                // nothing.
                case PasswordResult.Cancel:

                    Preferences.Set(ApplicationPreferences.PageIndex, (int) PagesIndex.Help);
                    MessagingCenter.Send(this, "HelpPage", ApplicationPreferences.OpenHelpPageFromSessionDetails);
                    await NavigationService.GoBackToRootAsync();
                    break;
            }
        }
    }
}

/*
 * Backs the popup where a CPR session's incident number, comment, session type and surface type
 * are entered, either for a new session passed in by navigation or for a stored session being
 * edited. OnNavigatedTo reads the edit-mode flag and the current session id from Preferences and
 * fills the form, and the selection commands record the chosen enum values and compute
 * IsValidated. For a new session, OnSave first loads the full session from the meter through the
 * device manager; it then writes the form values and device details into it, saves it through the
 * data service and goes back. Cancel, and saves outside edit mode, report through a "DialogResult"
 * message, and a ConnectPage message from MainPage closes the popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CPRMeter.Models;
using CPRMeter.Pages;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using Prism.Navigation;
using I18NPortable;
using Prism.Commands;
using Xamarin.Essentials;
using ApplicationPreferences = CPRMeter.Constants.ApplicationPreferences;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Controls.SelectionCustomView;
using Xamarin.Forms;
using SessionTypeItem = CPRMeter.Models.SelectionItem<CPRMeter.Enums.CprSessionType>;
using SurfaceTypeItem = CPRMeter.Models.SelectionItem<CPRMeter.Enums.SurfaceType>;
using Prism.Mvvm;
using CPRMeter.Utils;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Enums;

namespace CPRMeter.ViewModels.Popups
{
    public class SessionEditViewModel : BaseViewModel
    {
        #region -- Private Fields --

        private readonly IDeviceManager _deviceManager;
        private readonly IDataService _dataService;
        /// <summary>
        /// Enum values that OnSave writes to Session. They are kept apart from the
        /// SelectedSessionType and SelectedSurfaceType items and are updated by SetSelectedTypes or
        /// the selection commands.
        /// </summary>
        private CprSessionType _selectableSessionType;
        private SurfaceType _selectableSurfaceType;
        /// <summary>
        /// Read from Preferences in OnNavigatedTo. In edit mode the form starts validated and no
        /// full session is loaded from the meter.
        /// </summary>
        private bool _isEditionMode;
        /// <summary>
        /// Set only by the selection commands and never cleared. A new session can be saved only
        /// after both flags are true.
        /// </summary>
        private bool _isSurfaceTypeSelected;
        private bool _isSessionTypeSelected;

        #endregion

        #region -- Public Properties --

        private string _incidentNumber;
        public string IncidentNumber
        {
            get => _incidentNumber;
            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a new value
                // and raises PropertyChanged.
                if (string.Equals(_incidentNumber, value, StringComparison.Ordinal))
                {
                    return;
                }
                _incidentNumber = value;
                RaisePropertyChanged();
            }
        }

        private string _comment;
        public string Comment
        {
            get => _comment;
            set
            {
                if (string.Equals(_comment, value, StringComparison.Ordinal))
                {
                    return;
                }
                _comment = value;
                RaisePropertyChanged();
            }
        }

        private bool _isTrainingMode;
        public bool IsTrainingMode
        {
            get => _isTrainingMode;
            set
            {
                if (_isTrainingMode == value)
                {
                    return;
                }
                _isTrainingMode = value;
                RaisePropertyChanged();
            }
        }
        
        private bool _isLocked;
        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                if (_isLocked == value)
                {
                    return;
                }
                _isLocked = value;
                RaisePropertyChanged();
            }
        }
        
        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                {
                    return;
                }
                _isLoading = value;
                RaisePropertyChanged();
            }
        }
        
        private bool _isValidated;
        public bool IsValidated
        {
            get => _isValidated;
            set
            {
                if (_isValidated == value)
                {
                    return;
                }
                _isValidated = value;
                RaisePropertyChanged();
            }
        }

        private CprSession _session;
        public CprSession Session
        {
            get => _session;
            set
            {
                if (Equals(_session, value))
                {
                    return;
                }
                _session = value;
                RaisePropertyChanged();
            }
        }
        
        private SessionTypeItem _selectedSessionType;
        public SessionTypeItem SelectedSessionType
        {
            get => _selectedSessionType;
            set
            {
                if (Equals(_selectedSessionType, value))
                {
                    return;
                }

                _selectedSessionType = value;
                RaisePropertyChanged();
            }
        }

        private SurfaceTypeItem _selectedSurfaceType;
        public SurfaceTypeItem SelectedSurfaceType
        {
            get => _selectedSurfaceType;
            set
            {
                if (Equals(_selectedSurfaceType, value))
                {
                    return;
                }
                _selectedSurfaceType = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<SessionTypeItem> _sessionTypes;
        public ObservableCollection<SessionTypeItem> SessionTypes
        {
            get => _sessionTypes;
            set
            {
                if (Equals(_sessionTypes, value))
                {
                    return;
                }
                _sessionTypes = value;
                RaisePropertyChanged();
            }
        }

        private ObservableCollection<SurfaceTypeItem> _surfaceTypes;
        public ObservableCollection<SurfaceTypeItem> SurfaceTypes
        {
            get => _surfaceTypes;
            set
            {
                if (Equals(_surfaceTypes, value))
                {
                    return;
                }
                _surfaceTypes = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        #region -- Commands --

        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancel);

        public ICommand SaveCommand => SingleExecutionCommand.FromFunc(OnSave);

        /// <summary>
        /// Each read of this property builds a new DelegateCommand, so a binding that reads it
        /// again gets a different instance.
        /// </summary>
        public DelegateCommand<object> SelectedSessionTypeCommand => new DelegateCommand<object>(OnSelectedSessionType);

        public DelegateCommand<object> SelectedSurfaceTypeCommand => new DelegateCommand<object>(OnSelectedSurfaceType);

        #endregion

        #region -- Constructors --

        public SessionEditViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService,
            IDataService dataService, IDeviceManager deviceManager) : base(strings, navigationService, platformService)
        {
            // Subscribed here and removed in Destroy. While the subscription is live, a
            // ConnectPage message sent by MainPage closes this popup.
            MessagingCenter.Subscribe<MainPage>
                (
                    this,
                    ApplicationPreferences.ConnectPage,
                    ClosePopup
                );
            
            _dataService = dataService;
            _deviceManager = deviceManager;

            IsLoading = false;
            IsLocked = false;
            
            // Builds the selector lists at construction so they exist before navigation; edit mode
            // rebuilds them in OnNavigatedTo.
            InitSelectors();
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionEditPopup"), 
                InteractionType.RequestFulfilled, null, EventType.Info);
        }
        
        #endregion

        protected override void Destroy()
        {
            // Removing the subscription stops a destroyed view model from reacting to ConnectPage
            // messages.
            MessagingCenter.Unsubscribe<MainPage>(this, ApplicationPreferences.ConnectPage);
            base.Destroy();
        }
        
        private void ClosePopup(MainPage obj)
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionEditPopup"), InteractionType.Observation, 
                "Session Edit Popup closed", EventType.Info);
            NavigationService.GoBackAsync();
        }

        protected override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Defaults to false when the preference has never been set, which means a new session.
            _isEditionMode = Preferences.Get(ApplicationPreferences.IsEditionSessionMode, false);

            if (_isEditionMode)
            {
                // The stored session is matched by the id kept in the CurrentSessionId preference,
                // or an empty string if that is unset. The following lines read its fields, so a
                // match is expected.
                Session = _dataService.GetSessions(false).FirstOrDefault(i => i.Id == Preferences.Get(
                    ApplicationPreferences.CurrentSessionId, string.Empty));
                IncidentNumber = Session.IncidentNumber;
                Comment = Session.Comment;
                // The lists are rebuilt before SetSelectedTypes, which picks the selected items
                // out of the collections that are bound at that moment.
                InitSelectors();
                SetSelectedTypes();
                // Edit mode starts validated because the stored session already carries both
                // types.
                IsValidated = true;
                IsTrainingMode = Session.SessionType == CprSessionType.Training;
            }
            else
            {
                // A new session arrives in the "Session" navigation parameter.
                Session = (CprSession)parameters["Session"];
                // Uses whatever items are already selected; with none selected, IsValidated stays
                // false until both selection commands have run.
                IsValidated = (SelectedSessionType != null) && (SelectedSurfaceType != null);
            }
        }

        private void SetSelectedTypes()
        {
            // FirstOrDefault matches by enum value, and the next line reads .Value. The session's
            // types must therefore be among the items InitSelectors built: Clinical or Training
            // here, Firm or Soft below.
            SelectedSessionType = SessionTypes.FirstOrDefault(i => i.Value == Session.SessionType);
            _selectableSessionType = SelectedSessionType.Value;

            SelectedSurfaceType = SurfaceTypes.FirstOrDefault(i => i.Value == Session.SurfaceType);
            _selectableSurfaceType = SelectedSurfaceType.Value;
        }

        private void OnSelectedSessionType(object obj)
        {
            // The form's list sends no command parameter; its TwoWay SelectedItem has already set
            // SelectedSessionType.
            var item = (obj as SelectableButton)?.Value as SessionTypeItem ?? SelectedSessionType;
            if (item == null)
                return;
            _selectableSessionType = item.Value;
            _isSessionTypeSelected = true;
            if (!_isEditionMode)
            {
                // Outside edit mode the form becomes valid once both a session type and a surface
                // type are picked, in either order. For example, picking Training first leaves
                // IsValidated false until a surface is chosen.
                IsValidated = (_isSessionTypeSelected && _isSurfaceTypeSelected);
            }

            // Training mode follows the chosen type: Training sets it to true and Clinical sets it
            // to false.
            IsTrainingMode = item.Value == CprSessionType.Training;
        }

        private void OnSelectedSurfaceType(object obj)
        {
            var item = (obj as SelectableButton)?.Value as SurfaceTypeItem ?? SelectedSurfaceType;
            if (item == null)
                return;
            _selectableSurfaceType = item.Value;
            _isSurfaceTypeSelected = true;

            if (!_isEditionMode)
            {
                IsValidated = (_isSessionTypeSelected && _isSurfaceTypeSelected);
            }
        }

        private async Task OnSave()
        {
            // Locks the form for the save; the unselected-types return and the failed-meter-read
            // return unlock it again.
            IsLocked = true;

            // The failure title is stored first and cleared only after SaveSession, so any return
            // before that point leaves it in Preferences.
            Preferences.Set(ApplicationPreferences.ConnectionFailedTitle, Strings["failedToImportSession"]);

            if (Session == null)
                return;

            if (!_isEditionMode)
            {
                if (!_isSessionTypeSelected || !_isSurfaceTypeSelected)
                {
                    // Saving before both types are chosen does nothing; the form stays usable.
                    IsLocked = false;
                    return;
                }

                IsLoading = true;
                // Only a new session is completed from the meter, and the result replaces Session
                // before the form values are written into it.
                var fullSession = await _deviceManager.GetFullSession(Session);
                
                if (fullSession == null)
                {
                    // The meter could not be read; the user may cancel or try again.
                    IsLoading = false;
                    IsLocked = false;
                    return;
                }

                Session = fullSession;

                if (!IsValidated)
                    return;
            }

            // The form values overwrite the session's fields, using the stored enum values rather
            // than the selected items.
            Session.IncidentNumber = IncidentNumber;
            Session.SessionType = _selectableSessionType;
            Session.SurfaceType = _selectableSurfaceType;
            Session.Comment = Comment;
            // Computed after the types are written, so the data service sees the session with its
            // new surface and session type.
            Session.GoodDepth = _dataService.CalculateGoodDepth(Session);

            // Device and app details come from Preferences, and each is an empty string if it was
            // never stored.
            Session.CPRmeterSerialNumber = Preferences.Get(ApplicationPreferences.CPRmeterSerialNumber, string.Empty);
            Session.FirmwareVersionCPRmeter = Preferences.Get(ApplicationPreferences.FirmwareVersion, string.Empty);
            Session.SoftwareVersionApplication = Preferences.Get(ApplicationPreferences.SoftwareRevision, string.Empty);
            
            bool sessionStatus = _dataService.SaveSession(Session);
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionEditPopup"), InteractionType.Observation, 
                "Session saved", EventType.Info);
            string message = string.IsNullOrWhiteSpace(IncidentNumber) ? 
                "Incident Number of Session is empty" : 
                "Incident Number of Session is not empty";
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionEditPopup"), InteractionType.Observation, 
                message, EventType.Info);
            
            Preferences.Set(ApplicationPreferences.ConnectionFailedTitle, string.Empty);
            // Records whether the saved session has an incident number; a whitespace-only value
            // counts as none.
            Preferences.Set(ApplicationPreferences.HasIncidentNumber, !string.IsNullOrWhiteSpace(IncidentNumber));

            // Reads the session back from storage by id, so the end event reports the stored copy
            // rather than the in-memory object.
            var session = _dataService.GetSessions(false).FirstOrDefault(i => i.Id == Session.Id);
            AnalyticService.TrackSessionEndEvent(_deviceManager.GetCurrentDeviceInfo(), session);
            
            // Rechecks the preference instead of _isEditionMode. In edit mode no DialogResult is
            // sent on save; outside it, the bool from SaveSession is sent.
            if (!Preferences.Get(ApplicationPreferences.IsEditionSessionMode, false))
                MessagingCenter.Send(this, "DialogResult", sessionStatus);

            await NavigationService.GoBackAsync();
        }
        
        private async Task OnCancel()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionEditPopup"), InteractionType.Observation, 
                "Session Edit Popup is canceled", EventType.Info);
            // The result is the edit-mode flag: true when cancelling an edit and false when
            // cancelling a new session.
            MessagingCenter.Send(this, "DialogResult", _isEditionMode);
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Builds new collections on each call, so the setters raise PropertyChanged, and any
        /// previously selected item is no longer one of the listed instances.
        /// </summary>
        private void InitSelectors()
        {
            SessionTypes = new ObservableCollection<SessionTypeItem>
            {
                new SessionTypeItem {Id = 1, Value = CprSessionType.Clinical, Name = Strings["clinical"]},
                new SessionTypeItem {Id = 2, Value = CprSessionType.Training, Name = Strings["training"]}
            };
            SurfaceTypes = new ObservableCollection<SurfaceTypeItem>
            {
                new SurfaceTypeItem {Id = 1, Value = SurfaceType.Firm, Name = Strings["firm"]},
                new SurfaceTypeItem {Id = 2, Value = SurfaceType.Soft, Name = Strings["soft"]}
            };
        }
    }
}

/*
 * Backs the sessions list screen: it loads stored CPR sessions from the data service and lets the
 * user select, delete, share or export them, open details for one, or replace the list with
 * sessions read from a picked JSON file. Most flows go through modal popups whose answers come
 * back as MessagingCenter messages, so each action is split between a command handler that opens a
 * popup and a subscribed handler that acts on the result. Sharing runs from the BeCareful popup,
 * to the password popup, to HandlePopupButtons, which exports the selection. The handlers share
 * _selectedSessions and the Sessions list. Subscriptions made in the constructor are removed in
 * Destroy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CPRMeter.Enums;
using CPRMeter.Helpers;
using CPRMeter.Models;
using CPRMeter.Pages;
using CPRMeter.Pages.Popups;
using CPRMeter.Services.DebugImport;
using CPRMeter.Services.Interfaces;
using Newtonsoft.Json;
using I18NPortable;
using Prism.Commands;
using Prism.Navigation;
using DynamicData;
using CPRMeter.Constants;
using CPRMeter.Services;
using CPRMeter.ViewModels.Popups;
using Zalrevel.Events.Models.Enums;
using ReactiveUI;
using Xamarin.Essentials;

namespace CPRMeter.ViewModels
{
    public class SessionsViewModel : BaseViewModel
    {
        private readonly IDataService _dataService;
        private readonly IDebugService _debugService;
        /// <summary>
        /// Holds the lazy query built in OnSelected, not a snapshot, so it reflects IsSelected
        /// flags at the time it is enumerated. Null means no selection has been made yet, or
        /// details were opened; the password and export paths then do nothing.
        /// </summary>
        private IEnumerable<CprSession> _selectedSessions;

        public SessionsViewModel(II18N strings, INavigationService navigationService, IPlatformService platformService, IDataService dataService, IDebugService debugService) : base(strings, navigationService, platformService)
        {
            _dataService = dataService;
            _debugService = debugService;
            
            // The three "DialogResult" subscriptions share one message name but are told apart by
            // sender type (and argument type), so each popup's answer reaches only its own
            // handler.
            MessagingCenter.Subscribe<BeCarefulViewModel, DialogResult>(this, "DialogResult", OnShareSession);
            MessagingCenter.Subscribe<PasswordPopupViewModel, PasswordResult>(this, "PasswordResult", HandlePopupButtons);
            MessagingCenter.Subscribe<DeleteConfirmationViewModel, DialogResult>(this, "DialogResult", OnDeleteDialogClosed);
            MessagingCenter.Subscribe<SessionDetailsViewModel>(this, ApplicationPreferences.SessionsLoaded, UpdateSessions);
            MessagingCenter.Subscribe<SessionEditViewModel, bool>(this, "DialogResult", UpdateSessions);
            MessagingCenter.Subscribe<HelpViewModel>(this, "HelpViewModel", UpdateSessions);
            MessagingCenter.Subscribe<MainPage>(this, ApplicationPreferences.SessionsLoaded, UnSelectItems);
            MessagingCenter.Subscribe<ConnectViewModel>(this, ApplicationPreferences.SessionsLoaded, OnSessionsLoaded);
            // Coming back from the Help page resumes an export by reopening the password popup,
            // which pairs with the Cancel branch of HandlePopupButtons.
            MessagingCenter.Subscribe<MainPage>(this, ApplicationPreferences.OpenSessionsPageFromHelp, OnContinueExport);
            Title = Strings["select"];
            // Fills the list once at construction; later refreshes come from the subscribed
            // messages.
            LoadSessions();
        }

        /// <summary>
        /// Each Unsubscribe must name the same sender and argument types as its Subscribe; a
        /// mismatched pair would leave that handler registered.
        /// </summary>
        protected override void Destroy()
        {
            MessagingCenter.Unsubscribe<BeCarefulViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<PasswordPopupViewModel, PasswordResult>(this, "PasswordResult");
            MessagingCenter.Unsubscribe<DeleteConfirmationViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel>(this, ApplicationPreferences.SessionsLoaded);
            MessagingCenter.Unsubscribe<SessionEditViewModel, bool>(this, "DialogResult");
            MessagingCenter.Unsubscribe<HelpViewModel>(this, "HelpViewModel");
            MessagingCenter.Unsubscribe<MainPage>(this, ApplicationPreferences.SessionsLoaded);
            MessagingCenter.Unsubscribe<ConnectViewModel>(this, ApplicationPreferences.SessionsLoaded);
            MessagingCenter.Unsubscribe<MainPage>(this, ApplicationPreferences.OpenSessionsPageFromHelp);
            base.Destroy();
        }

        private void OnContinueExport(MainPage obj)
        {
            OpenPasswordPopup();
        }

        /// <summary>
        /// Goes through OnGoToSessionDetailsAsync, so the imported session is not opened while
        /// selection mode is on.
        /// </summary>
        private async Task OnImportSessionAsync()
        {
            var session = _debugService.ParseImportingSession();
            await OnGoToSessionDetailsAsync(session);
        }

        private void OpenPasswordPopup()
        {
            if (_selectedSessions == null)
            {
                return;
            }
            
            // True when at least one selected session has a non-blank IncidentNumber. For example,
            // selections with "" and "A1" give true, and all blank gives false. It is passed to
            // the popup under the key "Session".
            var hasIncidentNumber = _selectedSessions.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.IncidentNumber)) != null;
            var navParameters = new NavigationParameters {{ "Session", hasIncidentNumber  }};

            // Navigation is posted to the main thread because this can be reached from message
            // handlers as well as from commands.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await NavigationService.NavigateAsync(nameof(PasswordPopup), navParameters, useModalNavigation: true, animated: false);
                
            });
        }

        private void UnSelectItems(MainPage obj)
        {
            IsInSelectionMode = false;
            SetSessionToUI();
        }

        // SessionEditViewModel sends whether the session was saved.
        private void UpdateSessions(object vm, bool isSaved)
        {
            SetSessionToUI();
        }

        private void UpdateSessions(object vm)
        {
            SetSessionToUI();
        }

        /// <summary>
        /// Reloads from the data service rather than patching the list. It also clears CanDoAction,
        /// and sets the title to "cancel" in selection mode and "select" otherwise.
        /// </summary>
        private void SetSessionToUI()
        {
            CanDoAction = false;
            Title = IsInSelectionMode ? Strings["cancel"] : Strings["select"];

            var sessions = _dataService.GetSessions(true);
            IsSessionsAny = sessions.Any();
            
            SessionsPageState = sessions.Any() 
                ? SessionsPageState.HasAnySession 
                : SessionsPageState.NoSessions;
            
            // A freshly loaded list is normally a new reference, so the Sessions setter raises
            // change notifications.
            Sessions = sessions;
        }

        private void OnSessionsLoaded(object model)
        {
            SetSessionToUI();
        }

        /// <summary>
        /// Only records the delete preference and opens the confirmation popup; the removal itself
        /// happens in OnDeleteDialogClosed when the answer is Ok.
        /// </summary>
        private async Task OnDeleteSessionsAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "Delete Sessions from CPRMeter 2");

            Preferences.Set(ApplicationPreferences.IsLocalSessionDeleted, true);
            await NavigationService.NavigateAsync(nameof(DeleteConfirmationPopup), useModalNavigation: true, animated: false);
        }

        private async void OnDeleteDialogClosed(DeleteConfirmationViewModel deleteConfirmationViewModel, DialogResult result)
        {
            if (result == DialogResult.Ok)
            {
                CanDoAction = false;

                try
                {
                    // Each removal and its broadcast of the removed Id are queued to the main
                    // thread, so they run after this loop rather than inside it.
                    foreach(var session in Sessions.Where(s => s.IsSelected))
                    {
                        Device.BeginInvokeOnMainThread(()=>
                        {
                            _dataService.RemoveSessionByID(session.Id);
                            MessagingCenter.Send(this, "DialogResult", session.Id);

                        });
                     }
              
                
                     // remainingSessions is the same list instance as Sessions, not a copy. RemoveMany
                     // below changes it in place, and only the new list built from it changes the
                     // reference the setter compares.
                     var remainingSessions = Sessions;

                        // When every session was selected, the list is simply replaced with an
                        // empty one instead of removing items one by one. With no selection (a
                        // delete confirmed on the details page) nothing is removed here.
                        if (_selectedSessions?.Count() == Sessions.Count)
                        {
                            Sessions = new List<CprSession>();
                        }
                        else
                        {
                            remainingSessions.RemoveMany(Sessions.Where(s => s.IsSelected));
                            Sessions = new List<CprSession>(remainingSessions);
                        }

                        // When nothing is left, the page switches to its empty state and selection
                        // mode and actions are turned off.
                        if (!Sessions.Any())
                        {
                            SessionsPageState = SessionsPageState.NoSessions;
                            IsInSelectionMode = false;
                            CanDoAction = false;
                            IsSessionsAny = false;
                        }

                        // Tells subscribers, with this view model as sender, that the session list
                        // changed.
                        MessagingCenter.Send(this, ApplicationPreferences.SessionsLoaded);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Updating the list after a delete failed: {e}");
                }
            }
        }



        /// <summary>
        /// First step of sharing; the warning popup's answer arrives in OnShareSession.
        /// </summary>
        private async Task OnShareSessionsAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "Share Sessions");
            await NavigationService.NavigateAsync(nameof(BeCarefulPopup), useModalNavigation: true, animated: false);
        }

        /// <summary>
        /// Only Continue moves on to the password popup; any other answer ends the share flow.
        /// </summary>
        private void OnShareSession(BeCarefulViewModel vm, DialogResult answer)
        {
            if(answer == DialogResult.Continue)
            {
                OpenPasswordPopup();
            }
        }

        /// <summary>
        /// Turning selection mode off clears IsSelected on every session and disables actions;
        /// turning it on leaves the flags as they are.
        /// </summary>
        private void OnSelectionModeToggle()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "SelectionModeToggle");
            IsInSelectionMode = !IsInSelectionMode;
            Title = IsInSelectionMode ? Strings["cancel"] : Strings["select"];
            if (!IsInSelectionMode)
            {
                foreach (var session in Sessions)
                {
                    session.IsSelected = false;
                }
                CanDoAction = false;
            }
        }

        /// <summary>
        /// The incoming item's IsSelected is copied onto every list entry with the same Id.
        /// CanDoAction then turns on when at least one entry is selected. For example, selecting
        /// one of three sessions makes the query yield one item and CanDoAction true.
        /// </summary>
        private void OnSelected(CprSession session)
        {
            foreach (var s in Sessions)
            {
                if (s.Id == session.Id)
                {
                    s.IsSelected = session.IsSelected;
                }
            }

            _selectedSessions = Sessions.Where(i => i.IsSelected);
            CanDoAction = _selectedSessions.Any();
        }

        /// <summary>
        /// Returns at once in selection mode, so tapping an item there only selects it.
        /// </summary>
        private async Task OnGoToSessionDetailsAsync(CprSession session)
        {
            if (IsInSelectionMode)
                return;

            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "Go To Session Details");
            // Clearing the selection makes later password popup results fall through the null
            // check in HandlePopupButtons.
            _selectedSessions = null;

            // The current session Id and a non-edit mode are stored before navigation, together
            // with passing the session as a parameter.
            Preferences.Set(ApplicationPreferences.CurrentSessionId, session.Id);
            Preferences.Set(ApplicationPreferences.IsEditionSessionMode, false);

            await NavigationService.NavigateAsync(nameof(SessionDetailsPage), ("Session", session));
        }

        /// <summary>
        /// Does not navigate itself. It stores the home page index and sends "SessionsPage" for
        /// another subscriber to act on.
        /// </summary>
        private async Task OnDownloadSessionsAsync()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "Download Sessions");
            Preferences.Set(ApplicationPreferences.PageIndex, (int) PagesIndex.HomePage);
            MessagingCenter.Send(this, "SessionsPage");
        }

        private async Task OnOpenSessionsFromJsonAsync()
        {
            var fileData = await FilePicker.PickAsync();
            // The picker returns null when the user cancels; nothing changes then.
            if (fileData is null)
            {
                return;
            }
                
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("SessionsPage"), InteractionType.Action, "Open Sessions From Json");
            using (var streamReader = new StreamReader(await fileData.OpenReadAsync()))
            {
                var json = streamReader.ReadToEnd();
                // An empty file reads as an empty list.
                var sessions = JsonConvert.DeserializeObject<IEnumerable<CprSession>>(json) ?? Enumerable.Empty<CprSession>();

                // The file's sessions replace the displayed list only; nothing here writes them to
                // the data service.
                IsSessionsAny = sessions.Any();
                SessionsPageState = sessions.Any()
                    ? SessionsPageState.HasAnySession
                    : SessionsPageState.NoSessions;

                // ToList gives a new List reference, so the Sessions setter always notifies for
                // loaded file data.
                Sessions = sessions.ToList();
            }
        }

        private void LoadSessions()
        {
            SetSessionToUI();
        }

        /// <summary>
        /// Acts only when a selection exists. Export copies the selected sessions into a
        /// TrainingSessionDataModel and passes the password typed in the popup to the data service.
        /// Cancel switches to the Help page index, messages the Help page and returns to the
        /// navigation root. Other results are ignored.
        /// </summary>
        private async void HandlePopupButtons(PasswordPopupViewModel viewModel, PasswordResult answerAsEnum)
        {
            if (_selectedSessions == null)
            {
                return;
            }
            
            if (answerAsEnum == PasswordResult.Export)
            {
                var exportModel = new TrainingSessionDataModel();
                // Enumerating the lazy selection here fixes which sessions are exported.
                exportModel.Sessions = new System.Collections.ObjectModel.ObservableCollection<CprSession>(_selectedSessions);
                
                await _dataService.ExportDataAsync(viewModel.Password, exportModel);
            }
            else if (answerAsEnum == PasswordResult.Cancel)
            {
                Preferences.Set(ApplicationPreferences.PageIndex, (int) PagesIndex.Help);
                MessagingCenter.Send(this, "HelpPage", ApplicationPreferences.OpenHelpPageFromSessions);
                await NavigationService.GoBackToRootAsync();
            }
        }

        #region --- Public Properties

        /// <summary>
        /// Besides Sessions, the setter also raises notifications for the two command properties.
        /// Those getters build a new command on each read, so bound controls pick up fresh
        /// instances.
        /// </summary>
        public List<CprSession> Sessions
        {
            get => _sessions;
            set
            {
                // List equality is by reference, so items removed from the same list in place do
                // not notify; only assigning a new list does.
                if (Equals(_sessions, value))
                    return;
                _sessions = value;
                this.RaisePropertyChanged(nameof(ToggleSelectionModeCommand));
                this.RaisePropertyChanged(nameof(SelectedCommand));
                this.RaisePropertyChanged(nameof(Sessions));
            }
        }

        /// <summary>
        /// Chooses between the empty view and the list view; it is set in every place that sets
        /// IsSessionsAny.
        /// </summary>
        public SessionsPageState SessionsPageState
        {
            get => _sessionsPageState;
            set
            {
                if (_sessionsPageState == value)
                    return;
                _sessionsPageState = value;
                this.RaisePropertyChanged(nameof(SessionsPageState));
            }
        }

        /// <summary>
        /// Also raises ToggleSelectionModeCommand, which re-reads that command when the mode
        /// changes.
        /// </summary>
        public bool IsInSelectionMode
        {
            get => _isInSelectionMode;
            set
            {
                if (_isInSelectionMode == value)
                    return;
                _isInSelectionMode = value;
                this.RaisePropertyChanged(nameof(ToggleSelectionModeCommand));
                this.RaisePropertyChanged(nameof(IsInSelectionMode));
            }
        }

        /// <summary>
        /// True only while selection mode has at least one selected session; it gates the delete
        /// and share actions.
        /// </summary>
        public bool CanDoAction
        {
            get => _canDoAction;
            set
            {
                if (_canDoAction == value)
                    return;
                _canDoAction = value;
                this.RaisePropertyChanged(nameof(CanDoAction));
            }
        }

        public bool IsSessionsAny
        {
            get => _isSessionsAny;
            set
            {
                if (_isSessionsAny == value)
                    return;
                _isSessionsAny = value;
                this.RaisePropertyChanged(nameof(IsSessionsAny));
            }
        }

        /// <summary>
        /// Raises a change notification only when the value actually changes, like the other
        /// setters.
        /// </summary>
        public bool IsImportSessionVisible
        {
            get => _isImportSessionVisible;
            set
            {
                if (_isImportSessionVisible == value)
                    return;
                _isImportSessionVisible = value;
                this.RaisePropertyChanged(nameof(IsImportSessionVisible));
            }
        }

        /// <summary>
        /// Each of these getters returns a new command object on every read.
        /// </summary>
        public ICommand ToggleSelectionModeCommand => new Command(OnSelectionModeToggle);
        public ICommand ImportSessionCommand => SingleExecutionCommand.FromFunc(OnImportSessionAsync, 20);
        public ICommand DeleteSessionsCommand => SingleExecutionCommand.FromFunc(OnDeleteSessionsAsync, 20);
        public ICommand ShareSessionsCommand => SingleExecutionCommand.FromFunc(OnShareSessionsAsync, 20);
        public ICommand DownloadSessionsCommand => SingleExecutionCommand.FromFunc(OnDownloadSessionsAsync, 20);
        public ICommand OpenSessionsFromJson => SingleExecutionCommand.FromFunc(OnOpenSessionsFromJsonAsync, 20);
        /// <summary>
        /// Takes the tapped session as its parameter, and uses 400 where the other single-execution
        /// commands use 20.
        /// </summary>
        public ICommand GoToSessionDetailsCommand => SingleExecutionCommand.FromFunc<CprSession>(OnGoToSessionDetailsAsync, 400);
        public DelegateCommand<CprSession> SelectedCommand => new DelegateCommand<CprSession>(OnSelected);

        #endregion
        
        #region --- Private Fields

        /// <summary>
        /// Backing fields for the properties above; each is written only through its property
        /// setter.
        /// </summary>
        private bool _canDoAction;
        private bool _isInSelectionMode;
        private bool _isSessionsAny;
        private bool _isImportSessionVisible;
        private List<CprSession> _sessions;
        private SessionsPageState _sessionsPageState;
        
        #endregion
    }
}

/*
 * Builds the app's bottom-tab shell: three tab views, each bound to a view model resolved from the
 * Prism container, are stacked in a ViewSwitcher above a TabHostView that picks the visible one.
 * Every change of the tab bar's selection is mirrored into the switcher and stored in the
 * PageIndex preference. Tab switches requested by other view models arrive as MessagingCenter
 * messages. A help detour started by an export is tracked in _helpOpenedFrom and
 * _isExportContinuing, so leaving help can resume the export on the sessions tab or in session
 * details. Destroy removes every subscription and event hook and destroys the tab view models.
 */
using System;
using System.ComponentModel;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Presenter;
using CPRMeter.ViewModels;
using CPRMeter.ViewModels.Popups;
using I18NPortable;
using Prism;
using Prism.Common;
using Prism.Ioc;
using Prism.Navigation;
using Sharpnado.Tabs;
using Xamarin.Essentials;
using Xamarin.Forms;
using DialogResult = CPRMeter.Enums.DialogResult;

namespace CPRMeter.Pages
{
    /// <summary>
    /// The tab host: home/connect, sessions and help. The tab shown follows the PageIndex
    /// preference, which the other pages set before they send the messages handled here.
    /// </summary>
    public class MainPage : BasePage, ITabContainer, IDestructible
    {
        /// <summary>
        /// Resolved once and handed to all three tab view models, so their navigation starts from
        /// this page.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly ViewSwitcher _viewSwitcher;
        private readonly ConnectViewModel _connectViewModel;
        private readonly HelpViewModel _helpViewModel;
        /// <summary>
        /// Read only by Destroy; order matches the tabs.
        /// </summary>
        private readonly BaseViewModel[] _tabViewModels;
        /// <summary>
        /// Which export flow opened the help tab (OpenHelpPageFromSessions or
        /// OpenHelpPageFromSessionDetails); null when the user opened it.
        /// </summary>
        private string _helpOpenedFrom;
        /// <summary>
        /// Set while an export goes back to the sessions tab: the tab keeps its selection.
        /// </summary>
        private bool _isExportContinuing;

        /// <summary>
        /// The page's whole content: row 0 (star height) holds the tab views, row 1 (auto height)
        /// the tab bar.
        /// </summary>
        public Grid Container { get; }
        public TabHostView TabHostView { get; }

        public MainPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            var strings = I18N.Current;
            var container = PrismApplicationBase.Current.Container;
            _navigationService = (INavigationService)container.Resolve(typeof(INavigationService));
            // Setting Page on an IPageAware navigation service makes it navigate relative to this
            // page; the NavigateAsync calls below rely on it.
            if (_navigationService is IPageAware pageAware)
                pageAware.Page = this;

            _connectViewModel = ResolveViewModel<ConnectViewModel>(container);
            var sessionsViewModel = ResolveViewModel<SessionsViewModel>(container);
            _helpViewModel = ResolveViewModel<HelpViewModel>(container);
            // Order follows PagesIndex: HomePage 0, Sessions 1, Help 2.
            _tabViewModels = new BaseViewModel[] { _connectViewModel, sessionsViewModel, _helpViewModel };
            // A lost connection sends the user back to the home tab; Destroy removes this handler.
            _connectViewModel.ConnectionLost += OnConnectionLost;

            _viewSwitcher = new ViewSwitcher();
            // Views are added in PagesIndex order, so one index selects the matching view in the
            // switcher and the matching tab in the bar.
            _viewSwitcher.Children.Add(new ConnectPage { BindingContext = _connectViewModel });
            _viewSwitcher.Children.Add(new SessionsPage { BindingContext = sessionsViewModel });
            _viewSwitcher.Children.Add(new HelpPage { BindingContext = _helpViewModel });

            TabHostView = new TabHostView();
            // Labels are looked up once, here, in the current I18N language.
            TabHostView.Children.Add(new BottomTabItem { Label = strings["cprMeter"] });
            TabHostView.Children.Add(new BottomTabItem { Label = strings["sessions"] });
            TabHostView.Children.Add(new BottomTabItem { Label = strings["help"] });
            // Handles taps on the bar and SelectTab calls alike, since both change SelectedIndex.
            TabHostView.PropertyChanged += OnTabHostPropertyChanged;

            Container = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Container.Children.Add(_viewSwitcher, 0, 0);
            Container.Children.Add(TabHostView, 0, 1);
            Content = Container;

            // Restores the last stored tab, or home when none is stored. An out-of-range stored
            // value also ends on home through SelectTab.
            SelectTab(Preferences.Get(ApplicationPreferences.PageIndex, (int)PagesIndex.HomePage));

            // Shows whichever tab PageIndex holds now, not a fixed tab.
            MessagingCenter.Subscribe<SessionsViewModel>(this, "SessionsPage", _ => SelectStoredTab());
            // Two view models send the same "HelpPage" message with a string naming where help was
            // opened from. The generic sender type keeps the two subscriptions apart.
            MessagingCenter.Subscribe<SessionsViewModel, string>(this, "HelpPage", OnOpenHelpPage);
            MessagingCenter.Subscribe<SessionDetailsViewModel, string>(this, "HelpPage", OnOpenHelpPage);
            MessagingCenter.Subscribe<SessionDetailsViewModel>(this, "SessionDetailsViewModel", _ => OnBackFromSessionDetails());
            MessagingCenter.Subscribe<SessionDetailsViewModel>(this, ApplicationPreferences.OpenHelpPageFromSessionDetails, _ => OnBackToHelpFromSessionDetails());
            MessagingCenter.Subscribe<HelpViewModel>(this, "HelpViewModel", _ => OnContinueFromHelp());
            // The reconnect flag is not read: home is shown either way.
            MessagingCenter.Subscribe<ReconnectViewModel, bool>(this, ApplicationPreferences.ConnectPage, (vm, isReconnected) => SelectTab((int)PagesIndex.HomePage));
            MessagingCenter.Subscribe<FirmwareIssueConnectViewModel>(this, ApplicationPreferences.ConnectPage, _ => SelectTab((int)PagesIndex.HomePage));
            // First-run chain: the consent answer is applied and then the permissions popup opens.
            // When that popup closes, the meter search restarts.
            MessagingCenter.Subscribe<CollectDataViewModel, DialogResult>(this, "DialogResult", OnCollectDataClosed);
            MessagingCenter.Subscribe<PermissionsViewModel, DialogResult>(this, "DialogResult", OnPermissionsClosed);
        }

        /// <summary>
        /// Prism's Resolve with a (Type, instance) pair supplies this page's navigation service for
        /// the view model's INavigationService constructor parameter.
        /// </summary>
        private T ResolveViewModel<T>(IContainerProvider container)
        {
            // Each tab's view model navigates from this page, like a page's own view model.
            return (T)container.Resolve(typeof(T), (typeof(INavigationService), _navigationService));
        }

        public void SelectTab(int index)
        {
            // Any index outside the children, such as -1 or 3, falls back to home (0).
            if (index < 0 || index >= _viewSwitcher.Children.Count)
                index = (int)PagesIndex.HomePage;

            // Setting the bar fires OnTabHostPropertyChanged, which also moves the switcher and
            // stores PageIndex. Setting the switcher here as well covers the case where the bar
            // already had this index and raised no change.
            TabHostView.SelectedIndex = index;
            _viewSwitcher.SelectedIndex = index;
        }

        private void SelectStoredTab()
        {
            SelectTab(Preferences.Get(ApplicationPreferences.PageIndex, (int)PagesIndex.HomePage));
        }

        private void OnTabHostPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes of the tab bar are ignored.
            if (e.PropertyName != nameof(TabHostView.SelectedIndex))
                return;

            var index = TabHostView.SelectedIndex;
            _viewSwitcher.SelectedIndex = index;
            // Every tab change is stored, so SelectStoredTab and the next start come back to this
            // tab.
            Preferences.Set(ApplicationPreferences.PageIndex, index);
            // Entering sessions normally sends the reload message. During an export resume it is
            // held back, and OnContinueFromHelp sends OpenSessionsPageFromHelp instead.
            if (index == (int)PagesIndex.Sessions && !_isExportContinuing)
            {
                // The sessions tab leaves selection mode and reloads what the other tabs stored.
                MessagingCenter.Send(this, ApplicationPreferences.SessionsLoaded);
            }
            else if (index != (int)PagesIndex.Help)
            {
                // Reached for home, and for sessions during an export resume. The help detour
                // state is cleared, so a later visit to help counts as opened by the user.
                _helpOpenedFrom = null;
                _helpViewModel.IsExportPending = false;
            }
        }

        private void OnOpenHelpPage(object sender, string openedFrom)
        {
            // Kept for OnContinueFromHelp, which uses it to choose where the export resumes.
            _helpOpenedFrom = openedFrom;
            _helpViewModel.IsExportPending = true;
            SelectTab((int)PagesIndex.Help);
        }

        private void OnBackFromSessionDetails()
        {
            // Returns to the stored tab, then asks the sessions tab to reload even if the tab did
            // not change and no handler ran.
            SelectStoredTab();
            MessagingCenter.Send(this, ApplicationPreferences.SessionsLoaded);
        }

        private void OnBackToHelpFromSessionDetails()
        {
            // Same steps as OnOpenHelpPage, but with a fixed origin because this message carries
            // no string.
            _helpOpenedFrom = ApplicationPreferences.OpenHelpPageFromSessionDetails;
            _helpViewModel.IsExportPending = true;
            SelectTab((int)PagesIndex.Help);
        }

        /// <summary>
        /// The help tab is done: when an export sent the user there, the export goes on where it
        /// started.
        /// </summary>
        private async void OnContinueFromHelp()
        {
            // Copied and cleared first, so the state is reset whichever branch runs. A repeated
            // message then finds null and does nothing.
            var openedFrom = _helpOpenedFrom;
            _helpOpenedFrom = null;
            _helpViewModel.IsExportPending = false;
            if (openedFrom == ApplicationPreferences.OpenHelpPageFromSessions)
            {
                // True only across SelectTab, whose tab handler runs synchronously and so skips
                // the SessionsLoaded reload.
                _isExportContinuing = true;
                SelectTab((int)PagesIndex.Sessions);
                _isExportContinuing = false;
                MessagingCenter.Send(this, ApplicationPreferences.OpenSessionsPageFromHelp);
            }
            else if (openedFrom == ApplicationPreferences.OpenHelpPageFromSessionDetails)
            {
                // PageIndex is stored so that OnBackFromSessionDetails later lands on sessions.
                // The export flag is both stored and passed as a navigation parameter.
                Preferences.Set(ApplicationPreferences.OpenHelpPageFromSessionDetails, true);
                Preferences.Set(ApplicationPreferences.PageIndex, (int)PagesIndex.Sessions);
                SelectTab((int)PagesIndex.Sessions);
                await _navigationService.NavigateAsync(nameof(SessionDetailsPage),
                    new NavigationParameters { { ApplicationPreferences.OpenHelpPageFromSessionDetails, true } });
            }
        }

        /// <summary>
        /// The connected meter is gone: a session form still open for it closes.
        /// </summary>
        private void OnConnectionLost(object sender, EventArgs e)
        {
            // Home is shown before the broadcast, so listeners react with the home tab already
            // visible.
            SelectTab((int)PagesIndex.HomePage);
            MessagingCenter.Send(this, ApplicationPreferences.ConnectPage);
        }

        private async void OnCollectDataClosed(CollectDataViewModel viewModel, DialogResult result)
        {
            // Through the help tab's switch, which shows the stored choice at once.
            _helpViewModel.IsAnalyticsEnabled = result == DialogResult.Yes;
            // The permissions popup opens whatever the consent answer was, as a modal without
            // animation.
            await _navigationService.NavigateAsync("PermissionsPopup", useModalNavigation: true, animated: false);
        }

        private async void OnPermissionsClosed(PermissionsViewModel viewModel, DialogResult result)
        {
            // Bluetooth and location may have been granted meanwhile; the search starts over.
            await _connectViewModel.SearchAsync();
        }

        /// <summary>
        /// Each Unsubscribe repeats the sender type, argument type and message name used in the
        /// constructor; MessagingCenter matches on all three.
        /// </summary>
        void IDestructible.Destroy()
        {
            MessagingCenter.Unsubscribe<SessionsViewModel>(this, "SessionsPage");
            MessagingCenter.Unsubscribe<SessionsViewModel, string>(this, "HelpPage");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel, string>(this, "HelpPage");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel>(this, "SessionDetailsViewModel");
            MessagingCenter.Unsubscribe<SessionDetailsViewModel>(this, ApplicationPreferences.OpenHelpPageFromSessionDetails);
            MessagingCenter.Unsubscribe<HelpViewModel>(this, "HelpViewModel");
            MessagingCenter.Unsubscribe<ReconnectViewModel, bool>(this, ApplicationPreferences.ConnectPage);
            MessagingCenter.Unsubscribe<FirmwareIssueConnectViewModel>(this, ApplicationPreferences.ConnectPage);
            MessagingCenter.Unsubscribe<CollectDataViewModel, DialogResult>(this, "DialogResult");
            MessagingCenter.Unsubscribe<PermissionsViewModel, DialogResult>(this, "DialogResult");
            _connectViewModel.ConnectionLost -= OnConnectionLost;
            TabHostView.PropertyChanged -= OnTabHostPropertyChanged;
            // Only tab view models that implement IDestructible are destroyed; the others are
            // skipped.
            foreach (var viewModel in _tabViewModels)
                (viewModel as IDestructible)?.Destroy();
        }
    }
}

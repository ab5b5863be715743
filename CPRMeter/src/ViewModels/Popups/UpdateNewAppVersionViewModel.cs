/*
 * Backs the popup that offers a new app version. Download requests storage-read permission, asks
 * the API for the new version's URL, downloads the file while ProgressValue and IsDownloading
 * reflect progress, and then starts the APK install on the main thread. The screen is kept on from
 * construction until ClosePopup, which both buttons use to go back and then send a "DialogResult"
 * message carrying Cancel or Download. If DownloadFile throws, the exception passes through
 * OnDownloadButton, so ClosePopup is not reached and the popup stays open.
 */
using CPRMeter.Enums;
using CPRMeter.Models.Rest;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using CPRMeter.Services.Network;
using CPRMeter.Services.PermissionManager;
using I18NPortable;
using Prism.Events;
using Prism.Navigation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using DialogResult = CPRMeter.Enums.DialogResult;
using CPRMeter.Helpers;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Enums;

namespace CPRMeter.ViewModels.Popups
{
    public class UpdateNewAppVersionViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly IPlatformService _platformService;
        private readonly IApiService _apiService;
        private readonly IDownloadService _downloadService;

        #endregion

        #region -- Public Properties --

        private double _progressValue;
        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                if (_progressValue == value)
                {
                    return;
                }
                _progressValue = value;
                RaisePropertyChanged();
            }
        }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading != value)
                {
                    _isDownloading = value;
                    RaisePropertyChanged();
                }
            }
        }
        #endregion

        #region -- Commands --

        public ICommand CancelCommand => SingleExecutionCommand.FromFunc(OnCancelButton);

        public ICommand DownloadCommand => SingleExecutionCommand.FromFunc(OnDownloadButton);

        #endregion

        #region -- Constructors --

        public UpdateNewAppVersionViewModel(II18N strings, INavigationService navigationService,
            IPlatformService platformService, IApiService apiService,
            IDownloadService downloadService) : base(strings, navigationService, platformService)
        {
            // Set on the main thread and paired with the reset in ClosePopup, so the screen stays
            // on while the popup is open.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.KeepScreenOn = true;
            });

            _platformService = platformService;
            _apiService = apiService;
            _downloadService = downloadService;
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("UpdateNewAppVersionPopup"), 
                InteractionType.RequestFulfilled, null, EventType.Info);
        }

        #endregion

        private async Task OnCancelButton()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("UpdateNewAppVersionPopup"), 
                InteractionType.Observation, "Cancel button clicked", EventType.Info);
            ClosePopup(DialogResult.Cancel);
        }

        private async Task OnDownloadButton()
        {
            AnalyticService.TrackEvent(AnalyticHelper.GetStringByKey("UpdateNewAppVersionPopup"), 
                InteractionType.Observation, "Download button clicked", EventType.Info);
            await DownloadFile();
            ClosePopup(DialogResult.Download);
        }
        
        private async Task DownloadFile()
        {
            try
            {
                // Runs before IsDownloading is set, so the downloading state is not shown while
                // the permission prompt is up.
                await PermissionManager.Current.RequestPermissionAndCustomPopupAfter(new Permissions.StorageRead());

                IsDownloading = true;
                var apiResponse = await _apiService.GetNewApplicationVersionAsync();

                // Uri parses the URL from the API response; a malformed URL throws
                // UriFormatException, which reaches the caller.
                var uri = new Uri(apiResponse.Url);
                // Progress<T> posts each report to the synchronization context captured here, so
                // ReportProgress runs on that context.
                var progress = new Progress<double>(ReportProgress);
                var cancellationTokenSource = new CancellationTokenSource();
                await _downloadService.DownloadFileAsync(uri.AbsoluteUri, progress, cancellationTokenSource.Token);
                // Only a complete download goes to the installer.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _platformService.InstallNewApk();
                });
            }
            catch (OperationCanceledException)
            {
                // A cancelled or timed-out download did not finish: the popup stays open.
                throw;
            }
            finally
            {
                // Runs on success, on cancellation and on any other exception, so the downloading
                // state is always cleared.
                IsDownloading = false;
            }
        }

        internal void ReportProgress(double value)
        {
            // Turns a percentage into a fraction; for example, a report of 42 becomes 0.42.
            ProgressValue = value / 100;
        }
        
        private async void ClosePopup(DialogResult result)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DeviceDisplay.KeepScreenOn = false;
            });
            // Navigation back is awaited before the message goes out, so listeners get the result
            // after the popup has been removed.
            await NavigationService.GoBackAsync();
            MessagingCenter.Send(this, "DialogResult", result);
        }
    }
}

/*
 * Downloads a URL into the app cache under a fixed file name and reports received bytes as a
 * percentage through the caller's progress reporter. The HttpClient pipeline includes a progress
 * handler that raises HttpReceiveProgress. Each download subscribes to it for its own duration,
 * and the event handler reports through the reporter held in a shared field.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Handlers;
using System.Threading;
using System.Threading.Tasks;
using CPRMeter.Constants;
using CPRMeter.Services.Interfaces;
using Xamarin.Essentials;

namespace CPRMeter.Services
{
    public class DownloadService : IDownloadService
    {
        #region Fields

        private HttpClient _client;
        private IPlatformService _platformService;
        private readonly ProgressMessageHandler _progressMessageHandler;
        private IProgress<double> _progress;
        private string _rootPath;
        #endregion

        #region Constructors
        public DownloadService(IPlatformService platformService)
        {
            _platformService = platformService;
            // Wrapping the default handler makes every response that _client reads raise progress
            // events.
            _progressMessageHandler = new ProgressMessageHandler(new HttpClientHandler());
            _client = new HttpClient(_progressMessageHandler);
        }
        #endregion

        #region Methods
        public async Task DownloadFileAsync(string url, IProgress<double> progress, CancellationToken token)
        {
            string path = Path.Combine(FileSystem.CacheDirectory, ApplicationPreferences.ExecutiveFileAsApk);
            try
            {
                _progress = progress;
                // Removing this subscription in finally stops handlers from piling up, so later
                // downloads do not report more than once per event.
                _progressMessageHandler.HttpReceiveProgress += ProgressMessageHandlerOnHttpReceiveProgress;
                using (Stream stream = await _client.GetStreamAsync(url, token))
                using (var fileStream = File.Create(path))
                {
                    await stream.CopyToAsync(fileStream, token);
                }
            }
            catch (Exception)
            {
                // A failed or cancelled download leaves no partial file, and the caller is told.
                File.Delete(path);
                throw;
            }
            finally
            {
                _progressMessageHandler.HttpReceiveProgress -= ProgressMessageHandlerOnHttpReceiveProgress;
            }
        }

        private void ProgressMessageHandlerOnHttpReceiveProgress(object sender, HttpProgressEventArgs e)
        {
            // If 512 of 1024 bytes have arrived, this reports 50.
            _progress.Report(e.ProgressPercentage);
        }
        #endregion
    }
}

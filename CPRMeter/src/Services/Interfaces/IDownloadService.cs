/*
 * Contract for downloading from a URL with fractional progress reports and cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CPRMeter.Services.Interfaces
{
    public interface IDownloadService
    {
        Task DownloadFileAsync(string url, IProgress<double> progress, CancellationToken token);
    }
}

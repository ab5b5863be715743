/*
 * Contract for fetching the newest application version and for downloading the new app's bytes
 * from a URI with integer progress reports.
 */
using CPRMeter.Models.Rest;
using System;
using System.Threading.Tasks;
using CPRMeter.Services.Network;

namespace CPRMeter.Services.Network
{
    public interface IApiService
    {
        Task<ApplicationVersion> GetNewApplicationVersionAsync();
        Task<byte[]> LoadNewAppAsync(Uri uri, IProgress<int> progress);
    }
}

using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using CPRMeter.Models.Rest;
using Newtonsoft.Json;

namespace CPRMeter.Services.Network
{
    /// <summary>
    /// Talks to the update server. Its address comes from the setting CPRMETER_API_URL, else the
    /// app's own default; the version file is "version" under that address.
    /// </summary>
    public class ApiService : IApiService
    {
        public const string DefaultApiUrl = "https://cprmeter-update.example/api/";
        public const string ApiUrlSetting = "CPRMETER_API_URL";
        private const string VersionPath = "version";

        private readonly HttpClient _client;

        public ApiService()
        {
            var baseAddress = Environment.GetEnvironmentVariable(ApiUrlSetting);
            if (string.IsNullOrWhiteSpace(baseAddress))
            {
                baseAddress = DefaultApiUrl;
            }

            // Without the trailing slash the last path segment would be replaced by "version".
            _client = new HttpClient
            {
                BaseAddress = new Uri(baseAddress.EndsWith("/") ? baseAddress : baseAddress + "/"),
                Timeout = TimeSpan.FromSeconds(15)
            };
        }

        public async Task<ApplicationVersion> GetNewApplicationVersionAsync()
        {
            var json = await _client.GetStringAsync(VersionPath);
            return JsonConvert.DeserializeObject<ApplicationVersionRoot>(json)?.Updates;
        }

        /// <summary>
        /// Reads the file at the uri and reports the percentage read so far when the server names
        /// the length.
        /// </summary>
        public async Task<byte[]> LoadNewAppAsync(Uri uri, IProgress<int> progress)
        {
            using (var response = await _client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                var length = response.Content.Headers.ContentLength;
                using (var stream = await response.Content.ReadAsStreamAsync())
                using (var memory = new MemoryStream())
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        memory.Write(buffer, 0, read);
                        if (length > 0)
                        {
                            progress?.Report((int)(memory.Length * 100 / length.Value));
                        }
                    }
                    progress?.Report(100);
                    return memory.ToArray();
                }
            }
        }
    }
}

/*
 * Each test starts the stub update server as a separate process on a free loopback port and points
 * the app at it through environment variables. It then drives the app with scripted taps and waits
 * through AppRun and checks the printed screens, download progress, installer prompt and cached
 * APK. Server writes its payload into the run's home and hands it over with --apk unless servesApk
 * is false. It waits for the server's startup line, and Dispose kills the whole process tree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace CPRMeter.Tests
{
    public class UpdateTests
    {
        // stubs/UpdateServer on a free port; the APK stalls halfway for 4 s, so the progress shows. Without an APK
        // its download answers 404.
        sealed class Server : IDisposable
        {
            readonly Process _process;
            /// <summary>
            /// Byte i*7 wraps mod 256, so the payload is not one repeated value and a byte-for-byte
            /// compare catches a corrupted or truncated download.
            /// </summary>
            public readonly byte[] Apk = Enumerable.Range(0, 200000).Select(i => (byte)(i * 7)).ToArray();
            public readonly string Url;

            public Server(string home, string version, bool servesApk = true)
            {
                // Binding port 0 lets the OS choose a free port, and stopping the listener
                // releases it so the server process can bind it.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var apk = Path.Combine(home, "served.apk");
                File.WriteAllBytes(apk, Apk);
                Url = $"http://127.0.0.1:{port}/api/";
                _process = Process.Start(new ProcessStartInfo("dotnet", $"exec \"{Path.Combine(AppRun.Bin, "UpdateServer.dll")}\" --port {port} --version {version} " + (servesApk ? $"--apk \"{apk}\" " : "") + "--pause 4")
                {
                    RedirectStandardOutput = true,
                });
                // Reading the first output line blocks until the server prints its startup
                // message, so the app does not contact it early.
                Assert.StartsWith("Update server on", _process.StandardOutput.ReadLine());
            }

            public void Dispose()
            {
                // Kill(true) also ends child processes, not just the dotnet host.
                _process.Kill(true);
                _process.Dispose();
            }
        }

        [Fact]
        public void NewerVersionIsOfferedDownloadedIntoTheCacheAndInstalled()
        {
            var run = new AppRun();
            using var server = new Server(run.Home, "2.0.0");
            run.Environment["CPRMETER_API_URL"] = server.Url;
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap DOWNLOAD", "wait 5" }).ToArray());

            Assert.Contains("=== UpdateNewAppVersionPopup ===", AppRun.After(output, "tap Next"));
            // Only 1 to 99 percent matches, so this proves a mid-download update during the
            // server's 4-second pause.
            Assert.Matches(@"\(progress [1-9]\d?%\)", AppRun.After(output, "tap DOWNLOAD"));
            var apk = Path.Combine(run.Home, ".cache/cprmeter/CPRMeter.apk");
            Assert.Contains($">> Package installer: install {apk} (200000 bytes)?", AppRun.After(output, "wait 5"));
            Assert.Equal(server.Apk, File.ReadAllBytes(apk));
        }

        [Fact]
        public void SameVersionOffersNothingAFailedDownloadInstallsNothingAndCancelClosesTheOffer()
        {
            var run = new AppRun();
            using var server = new Server(run.Home, "2.0.0", servesApk: false);
            run.Environment["CPRMETER_API_URL"] = server.Url;
            // An app version equal to the server's 2.0.0 offers nothing, so Next lands on
            // MainPage.
            run.Environment["CPRMETER_APP_VERSION"] = "2.0.0";
            Assert.Contains("=== MainPage ===", AppRun.After(run.Run(AppRun.FirstRun), "tap Next"));

            // With 1.9.9 the server's 2.0.0 is newer and the popup returns, but the download fails
            // because this server has no APK.
            run.Environment["CPRMETER_APP_VERSION"] = "1.9.9";
            var output = run.Run("wait 1", "tap DOWNLOAD", "wait 2", "tap Cancel");
            Assert.Contains("=== UpdateNewAppVersionPopup ===", AppRun.After(output, "wait 1"));
            Assert.Contains("=== UpdateNewAppVersionPopup ===", AppRun.After(output, "wait 2"));
            Assert.DoesNotContain("Package installer", output);
            Assert.Contains("=== MainPage ===", AppRun.After(output, "tap Cancel"));
            // A failed download leaves no file in the cache.
            Assert.False(File.Exists(Path.Combine(run.Home, ".cache/cprmeter/CPRMeter.apk")));
        }
    }
}

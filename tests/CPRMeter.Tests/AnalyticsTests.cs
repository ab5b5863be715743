/*
 * Runs AnalyticService in this process with a recording producer client put into its private
 * static field, then checks three things. A tracked event is sent only once analytics consent is
 * stored and the Chinese configuration is off. The sent JSON carries the common envelope
 * properties. A session end gives its end time in Unix milliseconds. HOME points at a fresh AppRun
 * directory for the whole test and is restored in finally. Sending is asynchronous, so the test
 * polls Sent before it asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Messaging.EventHubs.Producer;
using CPRMeter.Constants;
using CPRMeter.Models;
using CPRMeter.Services;
using CPRMeter.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Zalrevel.Events.Models.Enums;
using Xunit;

namespace CPRMeter.Tests
{
    // In process: the real Event Hubs client cannot reach the service here and fails quietly, so a recording client
    // (the SDK's mocking surface) takes its place in AnalyticService.
    public class AnalyticsTests
    {
        /// <summary>
        /// Each batch is built over its own backing list, which collects the events the batch
        /// accepts, so SendAsync can turn the batch back into JSON text. The lock on Sent guards
        /// the dictionary as well as the list.
        /// </summary>
        private sealed class RecordingClient : EventHubProducerClient
        {
            private readonly Dictionary<EventDataBatch, List<EventData>> _batches = new();
            public readonly List<string> Sent = new();

            public override ValueTask<EventDataBatch> CreateBatchAsync(CancellationToken token = default)
            {
                var store = new List<EventData>();
                // 1 << 20 is 1,048,576, the byte limit the batch reports.
                var batch = EventHubsModelFactory.EventDataBatch(1 << 20, store);
                lock (Sent)
                    _batches[batch] = store;
                return new ValueTask<EventDataBatch>(batch);
            }

            public override Task SendAsync(EventDataBatch batch, CancellationToken token = default)
            {
                // A batch not made by this client's CreateBatchAsync is not in the dictionary, so
                // the lookup throws KeyNotFoundException.
                lock (Sent)
                    Sent.AddRange(_batches[batch].Select(i => i.EventBody.ToString()));
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// GetDeviceId gives the fixed id that is later expected as DeviceUid. The other members do
        /// nothing.
        /// </summary>
        private sealed class Platform : IPlatformService
        {
            public string GetDeviceId() => "device-7";
            public void OpenAppSettings() { }
            public void InstallNewApk() { }
            public void OpenBluetoothSettings() { }
            public bool IsLocationServiceEnabled() => true;
        }

        [Fact]
        public void EventsCarryTheCommonPropertiesAndGoOutOnlyWithConsentOutsideChina()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            // AppRun.Home is a new temporary directory, so the preferences file the app keeps
            // under HOME starts out absent and no consent is stored yet.
            Environment.SetEnvironmentVariable("HOME", new AppRun().Home);
            try
            {
                Device.PlatformServices = new HeadlessPlatformServices(new MainLoop());
                DependencyService.RegisterSingleton<IPlatformService>(new Platform());
                // The fake platform is registered before Configure. The recording client replaces
                // the field after Configure and before the first TrackEvent.
                AnalyticService.Configure();
                var client = new RecordingClient();
                // If the field is renamed, GetField returns null and SetValue throws
                // NullReferenceException.
                typeof(AnalyticService).GetField("_producerClient", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, client);

                // The first event goes without consent, the second with consent but in the Chinese
                // configuration, and the third with consent outside it. Only the third may reach
                // Sent.
                AnalyticService.TrackEvent("NoConsent", InteractionType.Appear);
                Preferences.Set(ApplicationPreferences.IsAnalyticsEnable, true);
                Preferences.Set(ApplicationPreferences.IsChineseConfiguration, true);
                AnalyticService.TrackEvent("Chinese", InteractionType.Appear);
                Preferences.Set(ApplicationPreferences.IsChineseConfiguration, false);
                AnalyticService.TrackEvent("Consent", InteractionType.Appear);
                // Polls for up to 50 × 100 ms = 5 s for the first send. The extra 300 ms lets a
                // late send of an earlier event arrive, so that Assert.Single would catch it.
                for (var i = 0; i < 50 && client.Sent.Count == 0; i++)
                    Thread.Sleep(100);
                Thread.Sleep(300);

                var e = JsonDocument.Parse(Assert.Single(client.Sent)).RootElement;
                string Property(string name) => e.GetProperty(name).GetString();
                Assert.Equal("Consent", e.GetProperty("Data").GetProperty("PageContext").GetString());
                Assert.Equal("CPRMeter", Property("ApplicationNamespace"));
                Assert.Equal(AppInfo.Name, Property("ApplicationName"));
                Assert.Equal(AppInfo.VersionString, Property("ApplicationVersion"));
                Assert.True(Guid.TryParse(Property("ApplicationSessionId"), out _));
                // The "none" default applies only if the serial number key was never written.
                Assert.Equal(Preferences.Get(ApplicationPreferences.AppAnalyticSerialNumber, "none"), Property("ApplicationUid"));
                Assert.Equal("device-7", Property("DeviceUid"));

                // A session end carries its end time in Unix milliseconds.
                var end = new DateTimeOffset(2024, 3, 12, 10, 15, 30, TimeSpan.Zero);
                // Sent[1] is read below, which holds only because exactly one event was sent
                // before this one.
                AnalyticService.TrackSessionEndEvent(new Zalrevel.Events.Models.Common.Manikin(), new CprSession
                {
                    Id = "EP0009", SessionEndTime = end, NoOfCompressions = 30, DurationTime = TimeSpan.FromSeconds(30), MeanDepth = "0", MeanRate = "0",
                    Pauses = new List<CompressionInactivity> { new CompressionInactivity { InactivityDuration = 30000 } }
                });
                // Waits up to another 5 s for the second message.
                for (var i = 0; i < 50 && client.Sent.Count < 2; i++)
                    Thread.Sleep(100);
                var data = JsonDocument.Parse(client.Sent[1]).RootElement.GetProperty("Data");
                Assert.Equal(end.ToUnixTimeMilliseconds(), data.GetProperty("TrainingSession").GetProperty("SessionTimestampMs").GetInt64());
            }
            finally
            {
                // Environment variables are process-wide, so leaving HOME on the temporary
                // directory would change it for later tests in the same run.
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }
    }
}

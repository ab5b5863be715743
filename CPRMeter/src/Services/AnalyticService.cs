/*
 * Sends analytics events from the app to an Azure Event Hub. Configure must run first: it creates
 * or reloads a persisted install serial number, fills the shared CommonProperties with per-launch
 * values and creates the static producer client. Each Track method builds a typed payload, wraps
 * it in an event envelope through CreateEvent, serializes it to JSON and passes it to SendEvent
 * without awaiting the result. SendEvent checks user preferences and sends the JSON in a one-event
 * batch on a background task, discarding any send failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Azure.Messaging.EventHubs.Producer;
using Newtonsoft.Json;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Extensions;
using CPRMeter.Models;
using CPRMeter.Services.Interfaces;
using I18NPortable;
using Zalrevel.Ble;
using Zalrevel.Events.Models;
using Zalrevel.Events.Models.Base;
using Zalrevel.Events.Models.Common;
using Zalrevel.Events.Models.Enums;
using Zalrevel.Events.Models.Helpers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Reflection;
using Application = Zalrevel.Events.Models.Common.Application;
using Event = Zalrevel.Events.Models.Base.Event;
using Object = System.Object;
using ScreenSize = Zalrevel.Events.Models.Common.ScreenSize;

namespace CPRMeter.Services
{
    /// <summary>
    /// Per-launch values that Configure fills once and CreateEvent copies into the envelope of
    /// every event.
    /// </summary>
    public class CommonProperties
    {
        public String ApplicationName { get; set; }
        public String ApplicationNamespace { get; set; }
        public Boolean ApplicationOnline { get; set; }
        public String ApplicationSessionId { get; set; }
        public String ApplicationVersion { get; set; }
        public String EventDataSchema { get; set; }
    }

    public class AnalyticService
    {
        /// <summary>
        /// Shared by every send. It stays null until Configure runs, and SendEvent skips sending
        /// while it is null.
        /// </summary>
        private static EventHubProducerClient _producerClient;
        /// <summary>
        /// Read by CreateEvent. Configure must set it before any Track call, or building the
        /// envelope throws before SendEvent is reached.
        /// </summary>
        private static CommonProperties _commonProperties;

        public static II18N Strings { get; } = I18N.Current;
        /// <summary>
        /// Used together with EntityPath to create the producer client in Configure. EntityPath
        /// names the event hub that receives every event.
        /// </summary>
        public const string ConnectionString = "Endpoint=sb://analytics-events.example/;SharedAccessKeyName=send;SharedAccessKey=<shared-access-key>";
        public const string EntityPath = "analyticsiot-prod-mobileapps-allevents";

        public static void Configure()
        {
            var appSerialNumber = Preferences.Get(ApplicationPreferences.AppAnalyticSerialNumber, String.Empty);

            // The serial number is generated only when none is stored, then reused on later
            // launches. This gives all events from one install the same ApplicationUid, which
            // CreateEvent reads back from this preference.
            if (string.IsNullOrEmpty(appSerialNumber))
            {
                appSerialNumber = Guid.NewGuid().ToString();
                Preferences.Set(ApplicationPreferences.AppAnalyticSerialNumber, appSerialNumber);
            }

            // Each Configure call gets a new ApplicationSessionId GUID, which groups the events of
            // one run. ApplicationOnline is fixed at false here.
            _commonProperties = new CommonProperties
            {
                EventDataSchema = Assembly.GetAssembly(typeof(Application)).GetName().Version.ToString(3),
                ApplicationName = AppInfo.Name,
                ApplicationNamespace = "CPRMeter",
                ApplicationOnline = false,
                ApplicationSessionId = Guid.NewGuid().ToString(),
                ApplicationVersion = AppInfo.Version.ToString()
            };

            // Created here and shared by all sends. CloseClientAsync disposes it.
            _producerClient = new EventHubProducerClient(ConnectionString, EntityPath);
        }

        /// <summary>
        /// Reports the session start with device model, OS, screen size in pixels and locale. The
        /// timestamp is the stored LaunchAppTime preference, or the current time when none is
        /// stored.
        /// </summary>
        public static void TrackApplicationOpenEvent()
        {
            SendEvent(Serialize<ApplicationSessionStart>.ToJson(CreateEvent(new ApplicationSessionStart
            {
                Application = new Application
                {
                    Locale = Strings.Locale
                },
                Device = new Zalrevel.Events.Models.Common.Device
                {
                    Model = DeviceInfo.Model,
                    Locale = Strings.Locale,
                    Manufacturer = DeviceInfo.Manufacturer,
                    Os = DeviceInfo.Platform.ToString(),
                    ScreenSize = new Zalrevel.Events.Models.Common.ScreenSize
                    {
                        Height = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Height),
                        Width = Convert.ToInt32(DeviceDisplay.MainDisplayInfo.Width),
                    },
                    Type = DeviceType.MobilePhone
                },
                SecuritySettings = new SecuritySettings() { }
            }, Zalrevel.Events.Models.Enums.EventType.ApplicationSessionStart, Preferences.Get(ApplicationPreferences.LaunchAppTime, DateTimeOffset.Now.ToUnixTimeMilliseconds())))).Forget();
        }

        /// <summary>
        /// Builds a TrainingSessionEnd event from a finished CPR session and the connected manikin.
        /// Any exception while building it is caught below and the event is dropped without notice.
        /// For example, Double.Parse rejecting MeanDepth or MeanRate has this effect.
        /// </summary>
        public static void TrackSessionEndEvent(Zalrevel.Events.Models.Common.Manikin manikinInfo, CprSession session)
        {
            try
            {
                // Percentages are floored, for example 47 of 60 correct releases gives 78. With
                // zero compressions they are 0.
                double fullRelease = session.NoOfCompressions == 0 ? 0 : Math.Floor((double)session.NumCompressionCorrectRelease / session.NoOfCompressions * 100);
                double adqDepth = session.NoOfCompressions == 0 ? 0 : Math.Floor((double)session.NumCompressionAdequateDepth / session.NoOfCompressions * 100);
                double adqRate = session.NoOfCompressions == 0 ? 0 : Math.Floor((double)session.NumCompressionAdequateRate / session.NoOfCompressions * 100);
                // An empty Pauses list makes Max throw. Such a session also ends in the catch and
                // sends nothing.
                var longestPauseMs = session.Pauses.Max(i => i.InactivityDuration);
                // DateTime.MinValue has a tick count of zero, so adding the pause gives ticks
                // equal to the pause alone, and converting back yields its seconds. For example,
                // 2600 ms becomes 2.6 s and rounds to 3. Math.Round rounds halves to even, so 2500
                // ms gives 2.
                DateTime date = DateTime.MinValue;
                date = date.AddMilliseconds(longestPauseMs);
                int longestPauseSeconds = (int)Math.Round(TimeSpan.FromTicks(date.Ticks).TotalSeconds, 0);

                string sessionType = String.Empty;
                // The locale is switched to en-US so that the session and surface labels are sent
                // in English whatever the UI language is. The saved locale is put back once the
                // event object is built.
                string locale = Strings.Locale;
                Strings.Locale = "en-US";
                // Session types other than Clinical and Training leave the label as an empty
                // string.
                switch (session.SessionType)
                {
                    case CprSessionType.Clinical:
                        sessionType = Strings["clinical"];
                        break;
                    case CprSessionType.Training:
                        sessionType = Strings["training"];
                        break;
                }

                string surfaceType = String.Empty;
                // Surfaces other than Firm and Soft are sent as an empty string.
                switch (session.SurfaceType)
                {
                    case SurfaceType.Firm:
                        surfaceType = Strings["firm"];
                        break;
                    case SurfaceType.Soft:
                        surfaceType = Strings["soft"];
                        break;
                }
                // Manikin fields are copied into a new object rather than sending manikinInfo
                // itself. All context IDs come from GetContext as empty strings.
                var sessionEvent = new TrainingSessionEnd
                {
                    Context = GetContext(),
                    Manikin = new Zalrevel.Events.Models.Common.Manikin
                    {
                        Uid = manikinInfo.Uid,
                        Name = manikinInfo.Name,
                        SerialNumber = manikinInfo.SerialNumber,
                        Type = manikinInfo.Type,
                        ConnectionType = manikinInfo.ConnectionType,
                        HostAddress = manikinInfo.HostAddress,
                        MainApplicationVersion = manikinInfo.MainApplicationVersion,
                        TimeToConnectMs = manikinInfo.TimeToConnectMs,
                    },
                    TrainingSession = new Zalrevel.Events.Models.Common.TrainingSession
                    {
                        DurationMs = (int)session.DurationTime.TotalMilliseconds,
                        Type = sessionType,
                        Name = session.Id,
                        SessionTimestampMs = session.SessionEndTime.ToUnixTimeMilliseconds(),
                    },
                    CprScore = new CprScore
                    {
                        FlowFractionPercentage = session.CompressionFraction,
                    },
                    CprTrainingStatistics = new CprTrainingStatistics
                    {
                        Compressions = new CprTrainingStatisticsCompressions
                        {
                            AverageDepthMm = Double.Parse(session.MeanDepth),
                            AveragePauseTimeMs = session.MeanPause,
                            AdequateDepthPercentage = adqDepth,
                            AdequateCompressionRatePercentage = adqRate,
                            AdequateCompressionReleasePercentage = fullRelease,
                            AverageCompressionRate = Double.Parse(session.MeanRate),
                            CompressionCount = session.NoOfCompressions,
                            LongestPauseInSeconds = longestPauseSeconds
                        },
                        Others = new CprTrainingStatisticsOthers
                        {
                            SurfaceType = surfaceType
                        }
                    }
                };
                Strings.Locale = locale;
                // The event is stamped with the current time. The session's own end time travels
                // separately in SessionTimestampMs.
                SendEvent(Serialize<TrainingSessionEnd>.ToJson(CreateEvent(sessionEvent, Zalrevel.Events.Models.Enums.EventType.TrainingSessionEnd, DateTimeOffset.Now.ToUnixTimeMilliseconds()))).Forget();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reports a manikin connection, copying the same manikin fields as the session-end event.
        /// </summary>
        public static void TrackDeviceConnectedEvent(Zalrevel.Events.Models.Common.Manikin manikinInfo)
        {
            SendEvent(Serialize<ManikinConnected>.ToJson(CreateEvent(new ManikinConnected
            {
                Context = GetContext(),
                Manikin = new Zalrevel.Events.Models.Common.Manikin
                {
                    Uid = manikinInfo.Uid, 
                    Name = manikinInfo.Name,
                    SerialNumber = manikinInfo.SerialNumber,
                    Type = manikinInfo.Type,
                    ConnectionType = manikinInfo.ConnectionType,
                    HostAddress = manikinInfo.HostAddress,
                    MainApplicationVersion = manikinInfo.MainApplicationVersion,
                    TimeToConnectMs = manikinInfo.TimeToConnectMs,
                },
            }, Zalrevel.Events.Models.Enums.EventType.ManikinConnected, DateTimeOffset.Now.ToUnixTimeMilliseconds()))).Forget();
        }

        /// <summary>
        /// Reports a disconnect carrying only the empty context and whether the user started it.
        /// </summary>
        public static void TrackDeviceDisconnectedEvent(Zalrevel.Ble.Device device, bool isDisconnectedByUser)
        {
            SendEvent(Serialize<ManikinDisconnect>.ToJson(CreateEvent(new ManikinDisconnect
            {
                Context = GetContext(),
                IsDisconnectedFromUser = isDisconnectedByUser
            }, Zalrevel.Events.Models.Enums.EventType.ManikinDisconnect, DateTimeOffset.Now.ToUnixTimeMilliseconds()))).Forget();
        }

        /// <summary>
        /// Returns a new context on each call, with every ID set to an empty string.
        /// </summary>
        private static Context GetContext()
        {
            return new Context
            {
                SimcaptureUserId = String.Empty,
                SimcaptureOrganisationId = String.Empty, 
                ZalrevelConnectOrganisationId = String.Empty,
                ZalrevelConnectUserId = String.Empty,
                ManikinConnectId = String.Empty,
                TrainingScenarioId = String.Empty,
                TrainingSessionId = String.Empty
            };
        }

        public static void TrackDeviceConnectionError(string errorCategory, string errorMessage, string stacktrace)
        {
        }

        /// <summary>
        /// eventType only sets the envelope's type. The payload is always a UserInteraction holding
        /// the page, element, interaction type and optional value.
        /// </summary>
        public static void TrackEvent(string pageName, InteractionType interactionType, string elementName = null, Zalrevel.Events.Models.Enums.EventType eventType = Zalrevel.Events.Models.Enums.EventType.UserInteraction, String value = null)
        {
            SendEvent(Serialize<UserInteraction>.ToJson(CreateEvent(new UserInteraction
            {
                PageContext = pageName,
                PageElementName = elementName,
                TransitionData = new UserInteractionTransitionData()
                {
                    InteractionType = interactionType,
                    Value = value
                }
            }, eventType, DateTimeOffset.Now.ToUnixTimeMilliseconds()))).Forget();
        }

        /// <summary>
        /// Disposes the shared producer client that Configure created.
        /// </summary>
        public static async Task CloseClientAsync()
        {
            await _producerClient.DisposeAsync();
        }

        /// <summary>
        /// Wraps any payload in the common envelope. The envelope holds a new EventUid per event,
        /// the caller's timestamp, the CommonProperties values, the install serial number from
        /// preferences and the device ID from IPlatformService.
        /// </summary>
        private static Event<T> CreateEvent<T>(T data, Zalrevel.Events.Models.Enums.EventType eventType, long timestampMs) where T : class
        {
            return new Event<T>
            {
                EventUid = Guid.NewGuid().ToString(),
                EventTimestampMs = timestampMs,
                ApplicationName = _commonProperties.ApplicationName,
                ApplicationNamespace = _commonProperties.ApplicationNamespace,
                ApplicationOnline = _commonProperties.ApplicationOnline,
                ApplicationSessionId = _commonProperties.ApplicationSessionId,
                ApplicationVersion = _commonProperties.ApplicationVersion,
                Data = data,
                ApplicationUid = Preferences.Get(ApplicationPreferences.AppAnalyticSerialNumber, String.Empty),
                DeviceUid = DependencyService.Get<IPlatformService>().GetDeviceId()
            };
        }
        
        /// <summary>
        /// Preferences are read on every call, so turning analytics off or switching to the Chinese
        /// configuration stops sending at once. In those cases, and before Configure, it returns an
        /// already completed task.
        /// </summary>
        private static Task SendEvent(string eventDataAsJson)
        {
            var isAnalyticsEnable = Preferences.Get(ApplicationPreferences.IsAnalyticsEnable, false);
            var isChinese = Preferences.Get(ApplicationPreferences.IsChineseConfiguration, false);

            if (!isAnalyticsEnable)
                return Task.CompletedTask;

            if(isChinese)
                return Task.CompletedTask;

            if (_producerClient == null)
                return Task.CompletedTask;

            // The send runs on the thread pool with one batch per event. Any exception from
            // creating or sending the batch is caught and discarded, so the returned task
            // completes without error.
            return Task.Run(async () =>
            {
                try
                {
                    using var eventBatch = await _producerClient.CreateBatchAsync();
                    eventBatch.TryAdd(new(Encoding.UTF8.GetBytes(eventDataAsJson)));
                    await _producerClient.SendAsync(eventBatch);
                }
                catch (Exception)
                {
                }

            });
        }
    }
}

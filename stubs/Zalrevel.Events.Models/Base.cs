// Stand-in for Zalrevel.Events.Models (the meter maker's analytics event library, not served here):
// the event envelope, written from AnalyticService.CreateEvent.
namespace Zalrevel.Events.Models.Base
{
    public class Event
    {
        public string EventUid { get; set; }
        public long EventTimestampMs { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationNamespace { get; set; }
        public bool ApplicationOnline { get; set; }
        public string ApplicationSessionId { get; set; }
        public string ApplicationVersion { get; set; }
        public string ApplicationUid { get; set; }
        public string DeviceUid { get; set; }
    }

    public class Event<T> : Event where T : class
    {
        public T Data { get; set; }
    }
}

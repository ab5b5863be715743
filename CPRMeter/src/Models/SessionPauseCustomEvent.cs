/*
 * Custom event handed to the event-file writer when a session is paused or resumed. EventType
 * takes one of the two type constants, and StartTime may stay null.
 */
using Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.Events;

namespace CPRMeter.Models
{
    public class SessionPauseCustomEvent : ICustomEvent
    {
        public const string EventIdConst = "session_pause_event";

        public const string SessionResumedEventType = "session_resumed";
        public const string SessionPausedEventType = "session_paused";

        public string EventId { get; set; } = EventIdConst;
        public string EventType { get; set; }
        public double? StartTime { get; set; }
    }
}

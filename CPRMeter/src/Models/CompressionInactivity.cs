using Realms;

namespace CPRMeter.Models
{
    /// <summary>
    /// A pause in the compressions of a session, stored in the session's Pauses list.
    /// Times in ms from the session start.
    /// </summary>
    public class CompressionInactivity : RealmObject
    {
        public long StartTime { get; set; }
        public long InactivityDuration { get; set; }
    }
}

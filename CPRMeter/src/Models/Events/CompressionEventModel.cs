using Realms;

namespace CPRMeter.Models.Events
{
    /// <summary>
    /// One compression of a stored session. It sits in a Realm list, so it derives from
    /// RealmObject rather than BaseEventModel. Times in ms (StartTime from the session start),
    /// depths in mm, forces in kg, rate per minute.
    /// </summary>
    public class CompressionEventModel : RealmObject
    {
        public long StartTime { get; set; }
        public int TimeToPeak { get; set; }
        public int TimeToStop { get; set; }
        public double MaxCompressionDepth { get; set; }
        public double ReleaseDepth { get; set; }
        public double PeakForce { get; set; }
        public double ReleaseForce { get; set; }
        public int CompressionRate { get; set; }
        public int HandPosition { get; set; }
        public bool IncompleteRelease { get; set; }
    }
}

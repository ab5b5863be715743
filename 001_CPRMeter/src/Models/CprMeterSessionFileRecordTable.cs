using Realms;

namespace CPRMeter.Models
{
    /// <summary>
    /// Stored copy of one record of the meter's session file (Zalrevel.Ble.CprMeter
    /// CprMeterSessionFileRecord); the property names match, so values copy by name.
    /// </summary>
    public class CprMeterSessionFileRecordTable : RealmObject
    {
        public int TimeOffsetMs { get; set; }
        public int TimeToPeakMs { get; set; }
        public int TimeToStopMs { get; set; }
        public double DepthMm { get; set; }
        public double ReleaseDepthMm { get; set; }
        public double ReleaseForce { get; set; }
        public double PeakForce { get; set; }
        public int Rate { get; set; }
        public int HandPosition { get; set; }
    }
}

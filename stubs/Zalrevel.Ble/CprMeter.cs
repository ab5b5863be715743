// Stand-in for Zalrevel.Ble (not served here): the session files a CPR meter stores, as the simulated
// meter hands them out (see README.md for the meters file they come from).
using System;

namespace Zalrevel.Ble.CprMeter
{
    /// <summary>
    /// Summary of one session stored on the meter. StartTime is the first compression's offset and
    /// StopTime the session length, both in seconds from SessionStartDateTime.
    /// </summary>
    public class CprMeterSummaryFile
    {
        public string CPRmeterSerialNumber { get; set; }
        public string FirmwareVersionCPRmeter { get; set; }
        public string SoftwareVersionApplication { get; set; }
        public byte VolumeNumber { get; set; }
        public string EpisodeFolderName { get; set; }
        public int EpisodeId { get; set; }
        public byte[] SummaryDataFile { get; set; }
        public DateTimeOffset SessionStartDateTime { get; set; }
        public DateTimeOffset SessionStopDateTime { get; set; }
        public short StartTime { get; set; }
        public short StopTime { get; set; }
        public byte CompressionInactivityPercent { get; set; }
        public short NumCompressionTotal { get; set; }
        public short NumCompressionCorrectRelease { get; set; }
        public short NumCompressionAdequateDepth { get; set; }
        public short NumCompressionAdequateRate { get; set; }
        public short NumCompressionWithRateInfo { get; set; }
        public short NumVentilations { get; set; }

        internal CprMeterSummaryFile Clone() => (CprMeterSummaryFile)MemberwiseClone();
    }

    /// <summary>
    /// One compression. Times in ms (TimeOffsetMs from the session start), depths in mm, forces in
    /// kg, rate per minute; HandPosition 0 = correct, other values = wrong hand position.
    /// </summary>
    public class CprMeterSessionFileRecord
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

        internal CprMeterSessionFileRecord Clone() => (CprMeterSessionFileRecord)MemberwiseClone();
    }
}

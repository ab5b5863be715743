using System;
using Realms;

namespace CPRMeter.Models
{
    /// <summary>
    /// Stored copy of a session summary file of the meter (Zalrevel.Ble.CprMeter
    /// CprMeterSummaryFile); the property names match, so values copy by name.
    /// </summary>
    public class CprMeterSummaryFileModel : RealmObject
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
    }
}

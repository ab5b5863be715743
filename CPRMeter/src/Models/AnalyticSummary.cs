/*
 * Holds one CPR session's summary as a Realm-persisted object. Every field, including numeric
 * measures such as depth, rate, counts and percentages, is stored as a string, so callers format
 * values before storing them and parse them after reading.
 */
using Realms;
using System;

namespace CPRMeter.Models
{
    /// <summary>
    /// Keeps all members through linker trimming, so the properties that Realm maps are not
    /// stripped from the build.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AnalyticSummary : RealmObject
    {
        /// <summary>
        /// Each new instance gets a fresh GUID string. Without a [PrimaryKey] attribute, Realm does
        /// not itself enforce uniqueness of this value.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Apart from Id, every property starts as null until a caller sets it.
        /// </summary>
        public string FileVersion { get; set; }
        public string EventDate { get; set; }
        public string StartTime { get; set; }
        public string TransferDate { get; set; }
        public string TransferTime { get; set; }
        public string SessionType { get; set; }
        public string SurfaceType { get; set; }
        public string IncidentID { get; set; }
        public string Comment { get; set; }
        public string ExportApplication { get; set; }
        public string SoftwareVersionApplication { get; set; }
        public string CPRmeterBLEFirmware { get; set; }
        public string FirmwareVersionCPRmeter { get; set; }
        public string CPRmeterSerialNumber { get; set; }
        public string CompleteSessionNumber { get; set; }
        public string ROSC { get; set; }
        public string CompressionReachAdequateDepth { get; set; }
        public string CompressionAchieveRate { get; set; }
        public string CompressionsAdequateRelease { get; set; }
        public string FlowFraction { get; set; }
        public string AverageDepth { get; set; }
        public string AverageRate { get; set; }
        public string AveragePeakForce { get; set; }
        public string Duration { get; set; }

        //5-Second Intervals
        public string TotalNumberCompressions { get; set; }
        /// <summary>
        /// Percentages are plain text with no range check, so nothing here keeps them between 0 and
        /// 100.
        /// </summary>
        public string PercentageOfCompressionsAdequateReleased { get; set; }
        public string PercentageOfCompressionsAdequateDepth { get; set; }
        public string PercentageOfCompressionsAdequateRate { get; set; }
        public string NumberHandsOffPauses { get; set; }
        public string AveragePauseTime { get; set; }

        public string NumOfPerfectCompressions { get; set; }
    }
}

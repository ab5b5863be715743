/*
 * Defines a row of the SQLite table named Summary, holding integer counts and percentages linked
 * to an EpisodeId.
 */
using SQLite;

namespace CPRMeter.Models.SQLite_Models
{
    [Table( "Summary" )]
    public class Summary
    {
        /// <summary>
        /// AutoIncrement lets SQLite assign Id when a row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// A plain integer with no foreign-key attribute, so nothing here checks that a matching
        /// episode exists.
        /// </summary>
        public int EpisodeId { get; set; }
        public int CompInactivityPercent { get; set; }
        public int CompCount { get; set; }
        public int CompCorrectReleaseCount { get; set; }
        public int CompAdequateDepthCount { get; set; }
        public int CompAdequateRateCount { get; set; }

        public int CompWithRateInfo { get; set; }

        public int CompMeanRateInfo { get; set; }

        public int CompAdequateDepthCountSoft { get; set; }
    }
}

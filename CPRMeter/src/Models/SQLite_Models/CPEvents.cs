/*
 * SQLite table of per-compression measurements, one row per event, grouped by episode through
 * EpisodeId. The static helpers write a batch in one transaction and read back the rows of one
 * episode.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;

namespace CPRMeter.Models.SQLite_Models
{
    [Table("CPEvents")]
    public class CPEvents
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public int EpisodeId { get; set; }
        public int TimeStamp { get; set; }
        public int TimeStampDifference { get; set; }
        public int CompressionDepth { get; set; }
        public int ReleaseForce { get; set; }
        public int peakForce { get; set; }
        public int timeInterval { get; set; }
        public float movingAverage { get; set; }
        public float immediateRate { get; set; }

        public static int InsertCPEventsLists(SQLiteConnection db, List<CPEvents> list)
        {
            // Passing true runs the whole batch inside one transaction. The method returns the
            // number of rows inserted.
            return db.InsertAll(list, true);
        }

        public static List<CPEvents> FetchCPEventsList(SQLiteConnection db, int episodeId)
        {
            // sqlite-net turns the predicate into SQL. An episode with no rows gives an empty
            // list.
            return db.Table<CPEvents>().Where(v => v.EpisodeId.Equals(episodeId)).ToList();
        }
    }
}

/*
 * SQLite table of ROSC intervals marked within an episode, each with start and end timestamps and
 * their differences. Inserts and reads use a connection passed in by the caller. Updates instead
 * take a connection from the platform file helper through the Xamarin DependencyService.
 */
using System.Collections.Generic;
using System.Linq;
using CPRMeter.Services.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace CPRMeter.Models.SQLite_Models
{
    [Table("ROSC")]
    public class ROSC
    {
        [PrimaryKey]
        [AutoIncrement]
        public int Id { get; set; }
        public int StartTimeStamp { get; set; }
        public int EndTimeStamp { get; set; }
        public int StartDifferenceTimeStamp { get; set; }
        public int EndDifferenceTimeStamp { get; set; }
        public bool IsMarkedROSC { get; set; }
        public int EpisodeId { get; set; }

        public void InsertRoscRow(SQLiteConnection db)
        {
            // sqlite-net writes the generated key back into Id, which UpdateRoscRecord later needs
            // to find the row.
            db.Insert(this);
        }

        public static List<ROSC> FetchListForEpisodeList(SQLiteConnection db, int episodeId)
        {
            var queryList = db.Table<ROSC>().Where(v => v.EpisodeId == episodeId);
            var listOfRoscs = new List<ROSC>();
            if (queryList != null)
            {
                listOfRoscs = queryList.ToList();
            }
            return listOfRoscs;
        }

        public int UpdateRoscRecord()
        {
            // Update matches the row by primary key and returns the count of rows changed, so 0
            // means no row had this Id.
            return DependencyService.Get<IFileHelper>().DbConnection().Update(this);
        }
    }
}

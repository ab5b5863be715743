/*
 * Contract over a SQLite database: it opens a connection, checks that the database exists, and
 * reads episodes, summaries, events and ROSC rows.
 */
using CPRMeter.Models;
using CPRMeter.Models.SQLite_Models;
using SQLite;
using System.Collections.Generic;

namespace CPRMeter.Services.Interfaces
{
    public interface IFileHelper
    {
        SQLiteConnection DbConnection();
        bool IsSQLiteDBExist();
        List<Episode> GetEpisodes();
        List<Summary> GetSummaries();
        List<CPEvents> GetEvents();
        List<ROSC> GetROSCs();
    }
}

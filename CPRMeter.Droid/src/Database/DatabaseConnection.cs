/*
 * Android implementation of IFileHelper, registered with the Xamarin.Forms DependencyService, that
 * opens the SQLite file in the personal folder, makes sure the four model tables exist and reads
 * their rows along with related children. DbConnection must run before any Get method, because
 * those methods use the _conn field that it sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CPRMeter.Models.SQLite_Models;
using CPRMeter.Services.Interfaces;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using SQLiteNetExtensions.Extensions;

[assembly: Xamarin.Forms.Dependency(typeof(CPRMeter.Droid.Database.DatabaseConnection))]

namespace CPRMeter.Droid.Database
{
    class DatabaseConnection : IFileHelper
    {
        SQLiteConnection _conn;
        string dbName = "CPRMeterDb.db3";   
        public SQLiteConnection DbConnection()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string databasePath = Path.Combine(folder, dbName);
            // Each call opens a new connection and replaces _conn; the Get methods use whichever
            // connection was opened last.
            _conn = new SQLiteConnection(databasePath);

            // CreateTable creates a table only when it is missing, so running this on every open
            // leaves existing data in place.
            _conn.CreateTable<Episode>();
            _conn.CreateTable<Summary>();
            _conn.CreateTable<CPEvents>();
            _conn.CreateTable<ROSC>();
            _conn.Commit();

            return _conn;
        }

        /// <summary>
        /// Checks only that the file exists; it does not open the file or look at its tables.
        /// </summary>
        public bool IsSQLiteDBExist()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string databasePath = Path.Combine(folder, dbName);
            
            return File.Exists(databasePath);
        }

        /// <summary>
        /// GetAllWithChildren also loads related rows through the relationship attributes on the
        /// model; _conn is null until DbConnection has run.
        /// </summary>
        public List<Episode> GetEpisodes()
        {
            return _conn.GetAllWithChildren<Episode>();
        }
        
        public List<Summary> GetSummaries()
        {
            return _conn.GetAllWithChildren<Summary>();
        }

        public List<CPEvents> GetEvents()
        {
            return _conn.GetAllWithChildren<CPEvents>();
        }

        public List<ROSC> GetROSCs()
        {
            return _conn.GetAllWithChildren<ROSC>();
        }

        /// <summary>
        /// Queries sqlite_master for a table of exactly that name; ExecuteScalar gives null when no
        /// row matches, which returns false.
        /// </summary>
        public static bool TableExists(SQLiteConnection connection, string tableName)
        {
            var cmd = connection.CreateCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=?", tableName);
            return cmd.ExecuteScalar<string>() != null;
        }
    }
}

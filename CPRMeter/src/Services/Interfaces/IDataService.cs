/*
 * Contract for session data work: reading and saving CprSession lists, removing a session by id,
 * and checking for broken or downloaded sessions. It also covers migrating a SQLite database to
 * Realm, saving bytes as a file and exporting training data with a password. Further calls check
 * for a newer app version and compute a good-depth string for a session.
 */
using CPRMeter.Models;
using CPRMeter.Models.Rest;
using Sharpnado.Tabs;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Zalrevel.Ble.CprMeter;
using Newtonsoft.Json;
using I18NPortable;
using Xamarin.Essentials;
using Xamarin.Forms;
using CPRMeter.Services.Interfaces;

namespace CPRMeter.Services.Interfaces
{
    public interface IDataService
    {
        /// <summary>
        /// isLocal defaults to false here and in GetSessions, so callers who omit it get the same
        /// choice in both calls.
        /// </summary>
        List<CprSession> CheckBrokenSessions(List<CprSession> sessions, bool isLocal = false);
        string GetSessionAsString(string path);
        Task<bool> IsNewAppVersionAvailable();
        void MigrateSQLiteDBToRealm();
        Task<FileData> SaveFileAsync(byte[] bytes, string fileName);
        List<CprSession> GetSessions(bool isLocal = false);
        ObservableCollection<CprSession> GetLatestUISessions(List<CprSession> sessions);
        bool SaveSession(CprSession session);
        ObservableCollection<CprSession> CheckDownloadedSessions(List<CprSession> sessions);
        void RemoveSessionByID(string sessionId);
        Task ExportDataAsync(string password, TrainingSessionDataModel model);
        bool IsSQLiteDBExist();
        string CalculateGoodDepth(CprSession session);
    }
}

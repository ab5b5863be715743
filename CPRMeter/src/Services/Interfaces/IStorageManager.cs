/*
 * Contract for persisting sessions as CprSessionTable rows (get, save, edit, remove by id), one
 * current AnalyticSummary (update, clear, get), and summary files and session records.
 */
using System.Collections.Generic;
using CPRMeter.Models;
using Zalrevel.Ble.CprMeter;

namespace CPRMeter.Services.Interfaces
{
    public interface IStorageManager
    {
        List<CprSessionTable> GetSessions();
        bool SaveSession(CprSessionTable session);
        void RemoveSessionByID(string sessionId);
        bool EditSession(CprSessionTable session);
        void UpdateAnalyticSummary(AnalyticSummary analyticSummary);
        void ClearAnalyticSummary();
        AnalyticSummary GetCurrentAnalyticSummary();
        void SaveSummaryFiles(List<CprMeterSummaryFile> summaryFiles);
        List<CprMeterSummaryFileModel> GetSummaryFiles();
        /// <summary>
        /// Records are stored against the sessionId passed alongside them.
        /// </summary>
        void SaveRecords(List<CprMeterSessionFileRecord> records, string sessionId);
    }
}

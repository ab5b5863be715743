using System;
using System.Collections.Generic;
using System.Linq;
using CPRMeter.Models;
using CPRMeter.Services.Interfaces;
using Realms;
using Zalrevel.Ble.CprMeter;

namespace CPRMeter.Services
{
    /// <summary>
    /// Keeps the sessions and the analytic summary in the default realm. Every change runs in its
    /// own write transaction.
    /// </summary>
    public class StorageManager : IStorageManager
    {
        private Realm Realm => Realm.GetInstance();

        public List<CprSessionTable> GetSessions()
        {
            return Realm.All<CprSessionTable>().ToList();
        }

        public bool SaveSession(CprSessionTable session)
        {
            // A session without an id could never be found again, so it is refused.
            if (string.IsNullOrWhiteSpace(session?.Id))
            {
                return false;
            }

            try
            {
                var realm = Realm;
                // update: true replaces a stored session with the same id instead of adding a
                // second one.
                realm.Write(() => realm.Add(session, update: true));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void RemoveSessionByID(string sessionId)
        {
            var realm = Realm;
            var session = realm.Find<CprSessionTable>(sessionId);
            if (session == null)
            {
                return;
            }

            realm.Write(() => realm.Remove(session));
        }

        public bool EditSession(CprSessionTable session)
        {
            // Only a session that is already stored can be edited.
            if (Realm.Find<CprSessionTable>(session?.Id) == null)
            {
                return false;
            }

            return SaveSession(session);
        }

        public void UpdateAnalyticSummary(AnalyticSummary analyticSummary)
        {
            // One summary at a time: the new one replaces whatever was kept before.
            var realm = Realm;
            realm.Write(() =>
            {
                foreach (var summary in realm.All<AnalyticSummary>().ToList())
                {
                    realm.Remove(summary);
                }
                realm.Add(analyticSummary);
            });
        }

        public void ClearAnalyticSummary()
        {
            var realm = Realm;
            realm.Write(() =>
            {
                foreach (var summary in realm.All<AnalyticSummary>().ToList())
                {
                    realm.Remove(summary);
                }
            });
        }

        public AnalyticSummary GetCurrentAnalyticSummary()
        {
            return Realm.All<AnalyticSummary>().ToList().LastOrDefault();
        }

        // Nothing in the app keeps the meter's summary files or records apart from its sessions;
        // IStorageManager names these members, so they exist.
        public void SaveSummaryFiles(List<CprMeterSummaryFile> summaryFiles) => throw new NotSupportedException();

        public List<CprMeterSummaryFileModel> GetSummaryFiles()
        {
            return Realm.All<CprMeterSummaryFileModel>().ToList();
        }

        public void SaveRecords(List<CprMeterSessionFileRecord> records, string sessionId) => throw new NotSupportedException();
    }
}

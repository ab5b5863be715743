/*
 * Turns stored session rows into the CprSession objects the pages use and back again. It adds the
 * flags the pages need: broken dates with their nearest good neighbours, and whether a meter's
 * session is already stored. It copies the episodes of the old SQLite database into the store
 * once, rebuilding compressions, pauses and summary percentages from the old rows. It also writes
 * sessions as CSV files into a zip that goes to the share sheet. Storage goes through
 * IStorageManager, CSV text comes from IParsingService and the version check from IApiService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Models;
using CPRMeter.Models.Events;
using CPRMeter.Models.SQLite_Models;
using CPRMeter.Services.Interfaces;
using CPRMeter.Services.Network;
using ICSharpCode.SharpZipLib.Zip;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CPRMeter.Services
{
    /// <summary>
    /// The sessions as the pages see them (CprSession) over the stored rows (CprSessionTable), the
    /// migration of the old SQLite database, the export and the app-version check.
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// Set once the old SQLite database has been copied, so sessions deleted afterwards do not
        /// come back on the next launch.
        /// </summary>
        private const string SQLiteDBMigratedKey = "IsSQLiteDBMigrated";
        /// <summary>
        /// Format of the neighbour names given to broken sessions: day, abbreviated month,
        /// four-digit year and 24-hour time, in the invariant culture.
        /// </summary>
        private const string DateFormat = "dd MMM yyyy HH:mm";

        private readonly IStorageManager _storageManager;
        private readonly IParsingService _parsingService;
        private readonly IApiService _apiService;

        public DataService(IStorageManager storageManager, IParsingService parsingService, IApiService apiService)
        {
            _storageManager = storageManager;
            _parsingService = parsingService;
            _apiService = apiService;
        }

        #region Sessions

        public List<CprSession> GetSessions(bool isLocal = false)
        {
            // Every stored row is mapped and then passed through CheckBrokenSessions. isLocal asks
            // for the newest-first order used by the local list.
            var sessions = _storageManager.GetSessions().Select(ToCprSession).ToList();
            return CheckBrokenSessions(sessions, isLocal);
        }

        public bool SaveSession(CprSession session)
        {
            // A null session writes nothing and reports failure.
            if (session == null)
            {
                return false;
            }

            // The row is built fresh from the model. Whether it replaces a stored row with the
            // same Id is decided by the storage manager.
            return _storageManager.SaveSession(ToCprSessionTable(session));
        }

        public void RemoveSessionByID(string sessionId)
        {
            _storageManager.RemoveSessionByID(sessionId);
        }

        /// <summary>
        /// Marks sessions whose date the meter lost (a year up to AppConstants.BrokenSessionYear)
        /// and names the nearest good sessions recorded before and after each of them. Local lists
        /// come back newest first.
        /// </summary>
        public List<CprSession> CheckBrokenSessions(List<CprSession> sessions, bool isLocal = false)
        {
            // A null list gives an empty list, so callers can always enumerate the result.
            if (sessions == null)
            {
                return new List<CprSession>();
            }

            foreach (var session in sessions)
            {
                // Set on every call in both directions, so a session whose year is later than
                // BrokenSessionYear loses an earlier flag.
                session.HasBrokenDate = session.SessionEndTime.Year <= AppConstants.BrokenSessionYear;
            }

            // The meter numbers its episodes in recording order, which still holds when the date
            // does not.
            var inRecordingOrder = sessions.OrderBy(s => s.EpisodeId).ToList();
            for (var i = 0; i < inRecordingOrder.Count; i++)
            {
                var session = inRecordingOrder[i];
                if (!session.HasBrokenDate)
                {
                    continue;
                }

                // Finds the nearest unbroken session before and after this one in episode order; a
                // missing neighbour leaves an empty name. Example: for episodes 4 good, 5 broken,
                // 6 broken, 7 good, both 5 and 6 get episode 4's date as previous and episode 7's
                // as next.
                var previous = inRecordingOrder.Take(i).LastOrDefault(s => !s.HasBrokenDate);
                var next = inRecordingOrder.Skip(i + 1).FirstOrDefault(s => !s.HasBrokenDate);
                session.PreviousGoodSessionName = previous?.SessionEndTimeUI.ToString(DateFormat, CultureInfo.InvariantCulture) ?? string.Empty;
                session.MostRecentGoodSessionName = next?.SessionEndTimeUI.ToString(DateFormat, CultureInfo.InvariantCulture) ?? string.Empty;
            }

            // Local lists are sorted by end time, newest first, with the higher episode id first
            // on equal times. Other lists keep the caller's order. Broken sessions, with their
            // early years, end up at the bottom of a local list.
            return isLocal
                ? sessions.OrderByDescending(s => s.SessionEndTime).ThenByDescending(s => s.EpisodeId).ToList()
                : sessions;
        }

        public ObservableCollection<CprSession> GetLatestUISessions(List<CprSession> sessions)
        {
            return new ObservableCollection<CprSession>(CheckBrokenSessions(sessions, true));
        }

        /// <summary>
        /// Marks the sessions of a meter that are already stored on the phone.
        /// </summary>
        public ObservableCollection<CprSession> CheckDownloadedSessions(List<CprSession> sessions)
        {
            // Ids of all stored sessions, gathered once so that each meter session is a single set
            // lookup.
            var storedIds = new HashSet<string>(_storageManager.GetSessions().Select(s => s.Id));
            foreach (var session in sessions ?? new List<CprSession>())
            {
                // A session being imported keeps its state, so an import in progress is not shown
                // as downloadable or imported.
                if (session.SessionState == SessionState.Importing)
                {
                    continue;
                }

                session.IsImported = storedIds.Contains(session.Id);
                session.SessionState = session.IsImported ? SessionState.Imported : SessionState.Download;
            }

            // Wraps the same objects that were just flagged. A null list gives an empty
            // collection.
            return new ObservableCollection<CprSession>(sessions ?? new List<CprSession>());
        }

        /// <summary>
        /// The share of compressions that reached an adequate depth, in whole percent.
        /// </summary>
        public string CalculateGoodDepth(CprSession session)
        {
            // NumCompressionTotal is preferred, and NoOfCompressions is used when it is zero.
            // Example: 45 adequate of 60 gives "75"; with no total at all the result is "0".
            var total = session.NumCompressionTotal > 0 ? session.NumCompressionTotal : session.NoOfCompressions;
            return Percent(session.NumCompressionAdequateDepth, total).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a session file: a file path, or the name of a file the app ships.
        /// </summary>
        public string GetSessionAsString(string path)
        {
            // An existing file path wins. Any other value is taken as the name of a manifest
            // resource in this assembly, and an unknown name gives null.
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }

            using (var stream = typeof(DataService).GetTypeInfo().Assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    return null;
                }
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        #endregion

        #region Files and export

        /// <summary>
        /// Writes the bytes into the cache folder and returns the file opened for reading.
        /// </summary>
        public async Task<FileData> SaveFileAsync(byte[] bytes, string fileName)
        {
            // Creates the cache folder when it is missing; an existing folder is left as it is.
            Directory.CreateDirectory(FileSystem.CacheDirectory);
            var path = Path.Combine(FileSystem.CacheDirectory, fileName);
            // File.Create replaces any earlier file of the same name.
            using (var stream = File.Create(path))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }

            // The returned FileData holds a read stream open on the file, so the caller must
            // dispose it.
            return new FileData(path, File.OpenRead(path));
        }

        /// <summary>
        /// One CSV file per session, zipped (encrypted when a password is given), saved in the cache
        /// folder and handed to the platform's share sheet.
        /// </summary>
        public async Task ExportDataAsync(string password, TrainingSessionDataModel model)
        {
            // The list of sessions wins. A single Session is used only when the list is missing or
            // empty, and with neither, nothing is exported.
            var sessions = model?.Sessions?.ToList() ?? new List<CprSession>();
            if (!sessions.Any() && model?.Session != null)
            {
                sessions.Add(model.Session);
            }
            if (!sessions.Any())
            {
                return;
            }

            byte[] zipBytes;
            using (var memory = new MemoryStream())
            {
                // IsStreamOwner = false lets disposing the zip stream finish the archive while
                // leaving the MemoryStream open. The bytes are therefore read only after this
                // using block ends.
                using (var zip = new ZipOutputStream(memory) { IsStreamOwner = false })
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        // Entries written after this point are encrypted with the password; an
                        // empty or null password leaves the zip unencrypted.
                        zip.Password = password;
                    }

                    var names = new HashSet<string>();
                    foreach (var session in sessions)
                    {
                        // Broken sessions take BrokenName, since their date cannot name them.
                        var sessionName = session.HasBrokenDate
                            ? session.BrokenName
                            : session.SessionEndTimeUI.ToString("yyyy-MM-dd_HH-mm", CultureInfo.InvariantCulture);
                        var csv = await _parsingService.ToCsvAsync(session, sessionName);

                        // Two sessions of the same minute must not overwrite each other in the zip.
                        var entryName = csv.Item1;
                        // names.Add fails on a name already used, and the loop then tries
                        // base_2.csv, base_3.csv and so on until one is free. Example: three
                        // entries named X.csv become X.csv, X_2.csv and X_3.csv.
                        for (var i = 2; !names.Add(entryName); i++)
                        {
                            entryName = $"{Path.GetFileNameWithoutExtension(csv.Item1)}_{i}.csv";
                        }

                        var bytes = System.Text.Encoding.UTF8.GetBytes(csv.Item2);
                        // The entry carries the export time, not the session time.
                        zip.PutNextEntry(new ZipEntry(entryName) { DateTime = DateTime.Now, Size = bytes.Length });
                        zip.Write(bytes, 0, bytes.Length);
                        zip.CloseEntry();
                    }
                }
                zipBytes = memory.ToArray();
            }

            // The name is unique only to the second, and an export in the same second replaces the
            // earlier file.
            var fileName = $"CPRMeter_Export_{DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture)}.zip";
            // The file's read stream stays open until the share request returns.
            using (var file = await SaveFileAsync(zipBytes, fileName))
            {
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = fileName,
                    File = new ShareFile(file.Path)
                });
            }
        }

        #endregion

        #region App version

        public async Task<bool> IsNewAppVersionAvailable()
        {
            try
            {
                var newVersion = await _apiService.GetNewApplicationVersionAsync();
                // A missing or unparseable version counts as no update. Otherwise the server's
                // version must be strictly greater than the installed one, compared field by field
                // as System.Version does.
                return Version.TryParse(newVersion?.Version, out var version) && version > AppInfo.Version;
            }
            catch (Exception)
            {
                // No answer from the update server means no update to offer.
                return false;
            }
        }

        #endregion

        #region SQLite migration

        public bool IsSQLiteDBExist()
        {
            // Without an IFileHelper registered for the platform, no old database is reported.
            return DependencyService.Get<IFileHelper>()?.IsSQLiteDBExist() ?? false;
        }

        /// <summary>
        /// Copies each episode of the old SQLite database (with its summary, compression events and
        /// ROSC marks) into the store once, under the id "sqlite-{episode id}".
        /// </summary>
        public void MigrateSQLiteDBToRealm()
        {
            var fileHelper = DependencyService.Get<IFileHelper>();
            // Runs at most once per install. The flag is set only after the loop, so an exception
            // midway leaves it unset and the next launch tries again.
            if (fileHelper == null || Preferences.Get(SQLiteDBMigratedKey, false))
            {
                return;
            }

            fileHelper.DbConnection();
            var summaries = fileHelper.GetSummaries();
            var events = fileHelper.GetEvents();
            var roscs = fileHelper.GetROSCs();
            // Episodes stored by an earlier, interrupted run are skipped, so no session is stored
            // twice.
            var storedIds = new HashSet<string>(_storageManager.GetSessions().Select(s => s.Id));

            foreach (var episode in fileHelper.GetEpisodes())
            {
                var id = $"sqlite-{episode.Id}";
                if (storedIds.Contains(id))
                {
                    continue;
                }

                // Uses the first summary of the episode, or null when it has none. Events are
                // sorted by time stamp, because offsets and pauses depend on their order. Only
                // ROSC rows flagged IsMarkedROSC are kept.
                var session = FromEpisode(
                    id,
                    episode,
                    summaries.FirstOrDefault(s => s.EpisodeId == episode.Id),
                    events.Where(e => e.EpisodeId == episode.Id).OrderBy(e => e.TimeStamp).ToList(),
                    roscs.Where(r => r.EpisodeId == episode.Id && r.IsMarkedROSC).ToList());
                SaveSession(session);
            }

            Preferences.Set(SQLiteDBMigratedKey, true);
        }

        private CprSession FromEpisode(string id, Episode episode, Summary summary, List<CPEvents> events, List<ROSC> roscs)
        {
            // Old sessions kept the local clock time with a zero offset; IsDBOld shows it as stored.
            var date = new DateTimeOffset(DateTime.SpecifyKind(episode.Date, DateTimeKind.Unspecified), TimeSpan.Zero);
            // Compression times become offsets from the first event, so the first compression
            // starts at 0. With no events the offset is 0.
            var firstTimeStamp = events.Any() ? events[0].TimeStamp : 0;

            // The rate is the stored immediate rate when it is positive, otherwise 60000 /
            // interval. Example: an interval of 500 ms gives 120 per minute. With neither a rate
            // nor an interval, the stored value is kept.
            var compressions = events.Select(e => new CompressionEventModel
            {
                StartTime = e.TimeStamp - firstTimeStamp,
                // The old database kept only the interval to the previous compression, so each
                // compression counts as half of it down and half up.
                TimeToPeak = e.timeInterval / 2,
                TimeToStop = e.timeInterval - e.timeInterval / 2,
                MaxCompressionDepth = e.CompressionDepth,
                PeakForce = e.peakForce,
                ReleaseForce = e.ReleaseForce,
                CompressionRate = (int)Math.Round(e.immediateRate > 0 || e.timeInterval <= 0 ? e.immediateRate : 60000.0 / e.timeInterval),
            }).ToList();

            // A gap between compressions is a pause unless the rescuer marked it as ROSC.
            var pauses = new List<CompressionInactivity>();
            // Each pause starts at the earlier event, as an offset from the first one, and lasts
            // the whole gap. A ROSC mark excuses the gap only when it covers both ends. Example:
            // events 0 and 3 500 ms after the first give a pause at 0 of 3 500 ms when the
            // threshold is lower.
            for (var i = 1; i < events.Count; i++)
            {
                var from = events[i - 1].TimeStamp;
                var to = events[i].TimeStamp;
                if (to - from > AppConstants.PauseThresholdMs && !roscs.Any(r => r.StartTimeStamp <= from && r.EndTimeStamp >= to))
                {
                    pauses.Add(new CompressionInactivity { StartTime = from - firstTimeStamp, InactivityDuration = to - from });
                }
            }

            // Taken from the episode's minutes and seconds; for example, 2 min 15 s gives 135 000
            // ms. When these give 0 or less, the span from the first to the last event is used
            // instead.
            var durationMs = (episode.DurationInMins * 60 + episode.DurationInSeconds) * 1000;
            if (durationMs <= 0 && events.Any())
            {
                durationMs = events.Last().TimeStamp - firstTimeStamp;
            }
            // Total pause time, which also feeds the inactivity percent when there is no summary.
            var pauseMs = (int)pauses.Sum(p => p.InactivityDuration);

            // A name that does not parse, ignoring case, leaves the enum at its default value.
            Enum.TryParse(episode.SessionType, true, out CprSessionType sessionType);
            Enum.TryParse(episode.SurfaceType, true, out SurfaceType surfaceType);

            // The summary's count where one exists, else the number of events.
            var count = summary?.CompCount ?? events.Count;
            // Counts come from the old summary. Without a summary they are 0, except the
            // compression total, which is the event count, and the inactivity percent, which is
            // computed from the pauses. The adequate-depth count comes from the soft-surface
            // column when the surface type is Soft.
            var session = new CprSession
            {
                Id = id,
                IsDBOld = true,
                SessionEndTime = date,
                SessionStartDateTime = date,
                DeviceName = episode.DeviceName,
                DeviceNumber = episode.DeviceSerialNumber.ToString(CultureInfo.InvariantCulture),
                DurationTime = TimeSpan.FromMilliseconds(durationMs),
                SessionType = sessionType,
                SurfaceType = surfaceType,
                IncidentNumber = episode.IncidentNumber,
                Comment = episode.Comment,
                CPRmeterSerialNumber = episode.DeviceSerialNumber.ToString(CultureInfo.InvariantCulture),
                FirmwareVersionCPRmeter = episode.CPRMeterFirmwareVersion,
                SoftwareVersionApplication = episode.CPRMeterSoftwareVersion,
                EpisodeFolderName = string.IsNullOrEmpty(episode.Name) ? id : episode.Name,
                EpisodeId = episode.Id,
                NoOfCompressions = count,
                NumCompressionTotal = (short)count,
                NumCompressionCorrectRelease = (short)(summary?.CompCorrectReleaseCount ?? 0),
                NumCompressionAdequateDepth = (short)((surfaceType == SurfaceType.Soft ? summary?.CompAdequateDepthCountSoft : summary?.CompAdequateDepthCount) ?? 0),
                NumCompressionAdequateRate = (short)(summary?.CompAdequateRateCount ?? 0),
                NumCompressionWithRateInfo = (short)(summary?.CompWithRateInfo ?? 0),
                CompressionInactivityPercent = (byte)(summary?.CompInactivityPercent ?? Percent(pauseMs, durationMs)),
                SessionTime = durationMs,
                PauseTime = pauseMs,
                CompressionTime = Math.Max(0, durationMs - pauseMs),
                MeanPause = pauses.Any() ? pauseMs / pauses.Count : 0,
                MeanDepth = events.Any() ? Math.Round(events.Average(e => e.CompressionDepth)).ToString(CultureInfo.InvariantCulture) : "0",
                MeanForce = events.Any() ? Math.Round(events.Average(e => e.peakForce)).ToString(CultureInfo.InvariantCulture) : "0",
                MeanRate = (summary?.CompMeanRateInfo ?? 0).ToString(CultureInfo.InvariantCulture),
                Pauses = pauses,
                Compressions = compressions,
            };
            // The complement of inactivity: 15 percent inactivity gives a fraction of 85.
            session.CompressionFraction = 100 - session.CompressionInactivityPercent;
            session.GoodRelease = Percent(session.NumCompressionCorrectRelease, count).ToString(CultureInfo.InvariantCulture);
            // The good-rate share is taken of the compressions with rate information, not of all
            // compressions. Example: 80 adequate of 100 with rate info gives 80.
            session.GoodRate = Percent(session.NumCompressionAdequateRate, session.NumCompressionWithRateInfo);
            session.CompressionGoodRatePercentage = session.GoodRate;
            // Must come after NumCompressionTotal is set in the initializer, because
            // CalculateGoodDepth divides by it.
            session.GoodDepth = CalculateGoodDepth(session);
            return session;
        }

        private static int Percent(int part, int total)
        {
            // Rounds to the nearest whole percent, and a total of 0 or less gives 0 instead of
            // dividing. Math.Round rounds exact halves to even: 1 of 8 is 12.5 and gives 12, while
            // 3 of 8 is 37.5 and gives 38.
            return total > 0 ? (int)Math.Round(part * 100.0 / total) : 0;
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Row to page model, name by name. The row keeps the end time as text, the duration as
        /// text and the two types as numbers; three columns carry other names.
        /// </summary>
        private static CprSession ToCprSession(CprSessionTable t)
        {
            // An unparseable duration becomes zero, and an unparseable date becomes the default
            // DateTimeOffset, year 1. The int columns are cast straight to the enums. Pauses and
            // Compressions are placed in new lists rather than the row's collections.
            return new CprSession
            {
                Id = t.Id,
                SessionEndTime = ParseDate(t.DateTime),
                DeviceName = t.DeviceName,
                DeviceNumber = t.DeviceNumber,
                DurationTime = TimeSpan.TryParse(t.DurationTime, CultureInfo.InvariantCulture, out var duration) ? duration : TimeSpan.Zero,
                SessionType = (CprSessionType)t.SessionType,
                SurfaceType = (SurfaceType)t.SurfaceType,
                IncidentNumber = t.IncidentNumber,
                Comment = t.Comment,
                GoodRelease = t.GoodRelease,
                GoodDepth = t.GoodDepth,
                MeanDepth = t.MeanDepth,
                CompressionGoodRatePercentage = t.CompressionGoodRatePercentage,
                RecordsAsString = t.RecordsAsString,
                MeanRate = t.MeanRate,
                MeanForce = t.MeanForce,
                GoodRate = t.GoodRate,
                NoOfCompressions = t.NoOfCompressions,
                SessionTime = t.SessionTime,
                CompressionTime = t.CompressionTime,
                PauseTime = t.PauseTime,
                CompressionFraction = t.CompressionFraction,
                MeanPause = t.MeanPause,
                Pauses = t.Pauses.ToList(),
                Compressions = t.Compressions.ToList(),
                CPRmeterSerialNumber = t.CPRmeterSerialNumber,
                FirmwareVersionCPRmeter = t.FirmwareVersionCPRmeter,
                SoftwareVersionApplication = t.SoftwareVersionApplication,
                VolumeNumber = t.VolumeNumber,
                EpisodeFolderName = t.EpisodeFolderName ?? string.Empty,
                EpisodeId = t.EpisodeId,
                SummaryDataFile = t.SummaryDataFile,
                SessionStartDateTime = t.SummaryFileDateTime,
                StartTime = t.StartTime,
                StopTime = t.StopTime,
                CompressionInactivityPercent = t.CompressionInactivityPercent,
                NumCompressionTotal = t.NumCompressionTotal,
                NumCompressionCorrectRelease = t.NumCompressionCorrectRelease,
                NumCompressionAdequateDepth = t.NumCompressionAdequateDepth,
                NumCompressionAdequateRate = t.NumCompressionAdequateRate,
                NumCompressionWithRateInfo = t.NumCompressionWithRateInfo,
                IsDBOld = t.IsDBOld,
                IsBrokenDatePopupAlreadyShowed = t.IsBrokenDatePopupShowed,
                PreviousGoodSessionName = t.PrevoiusGoodSessionName,
                MostRecentGoodSessionName = t.NextGoodSessionName,
                // Everything in the store is on the phone already.
                SessionState = SessionState.Imported,
            };
        }

        /// <summary>
        /// Page model to a new unmanaged row, name by name; the UI-only values (HasBrokenDate,
        /// IsImported, IsSelected, SessionState, NumOfPerfectCompressions, SummaryFile) stay behind.
        /// </summary>
        private static CprSessionTable ToCprSessionTable(CprSession s)
        {
            // The end time is stored in round-trip format "o", which keeps its offset, and the
            // duration in constant format "c". ParseDate and the invariant TimeSpan.TryParse in
            // ToCprSession read these back.
            var t = new CprSessionTable
            {
                Id = s.Id,
                DateTime = s.SessionEndTime.ToString("o", CultureInfo.InvariantCulture),
                DeviceName = s.DeviceName,
                DeviceNumber = s.DeviceNumber,
                DurationTime = s.DurationTime.ToString("c", CultureInfo.InvariantCulture),
                SessionType = (int)s.SessionType,
                SurfaceType = (int)s.SurfaceType,
                IncidentNumber = s.IncidentNumber,
                Comment = s.Comment,
                GoodRelease = s.GoodRelease,
                GoodDepth = s.GoodDepth,
                MeanDepth = s.MeanDepth,
                CompressionGoodRatePercentage = s.CompressionGoodRatePercentage,
                RecordsAsString = s.RecordsAsString,
                MeanRate = s.MeanRate,
                MeanForce = s.MeanForce,
                GoodRate = s.GoodRate,
                NoOfCompressions = s.NoOfCompressions,
                SessionTime = s.SessionTime,
                CompressionTime = s.CompressionTime,
                PauseTime = s.PauseTime,
                CompressionFraction = s.CompressionFraction,
                MeanPause = s.MeanPause,
                CPRmeterSerialNumber = s.CPRmeterSerialNumber,
                FirmwareVersionCPRmeter = s.FirmwareVersionCPRmeter,
                SoftwareVersionApplication = s.SoftwareVersionApplication,
                VolumeNumber = s.VolumeNumber,
                EpisodeFolderName = s.EpisodeFolderName,
                EpisodeId = s.EpisodeId,
                SummaryDataFile = s.SummaryDataFile,
                SummaryFileDateTime = s.SessionStartDateTime,
                StartTime = s.StartTime,
                StopTime = s.StopTime,
                CompressionInactivityPercent = s.CompressionInactivityPercent,
                NumCompressionTotal = s.NumCompressionTotal,
                NumCompressionCorrectRelease = s.NumCompressionCorrectRelease,
                NumCompressionAdequateDepth = s.NumCompressionAdequateDepth,
                NumCompressionAdequateRate = s.NumCompressionAdequateRate,
                NumCompressionWithRateInfo = s.NumCompressionWithRateInfo,
                IsDBOld = s.IsDBOld,
                IsBrokenDatePopupShowed = s.IsBrokenDatePopupAlreadyShowed,
                PrevoiusGoodSessionName = s.PreviousGoodSessionName,
                NextGoodSessionName = s.MostRecentGoodSessionName,
            };

            // A null list on the model is stored as an empty collection.
            foreach (var pause in s.Pauses ?? new List<CompressionInactivity>())
            {
                t.Pauses.Add(pause);
            }
            foreach (var compression in s.Compressions ?? new List<CompressionEventModel>())
            {
                t.Compressions.Add(compression);
            }

            return t;
        }

        private static DateTimeOffset ParseDate(string value)
        {
            // RoundtripKind keeps the offset written by the "o" format. Text that does not parse
            // gives the default value.
            return DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var date)
                ? date
                : default(DateTimeOffset);
        }

        #endregion
    }
}

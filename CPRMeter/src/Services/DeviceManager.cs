/*
 * Scans for CPR meters, keeps one current Device, mirrors scan results into the bindable Devices
 * list, and turns what a meter stores into CprSession objects. ConnectToDeviceAsync makes a device
 * current, moves the ConnectionLost handler to it and writes its name, serial number, firmware,
 * software revision and battery level to Preferences, which ConnectViewModel reads back
 * afterwards. GetSimpleDataSessions builds summary-only sessions from the meter's summary files.
 * GetFullSession also reads the compression records and recomputes counts, percentages, means and
 * pauses in CalculateStatistics. A drop reported by the meter is tracked and passed on through
 * DeviceDisconnected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CPRMeter.Constants;
using CPRMeter.Enums;
using CPRMeter.Models;
using CPRMeter.Models.Events;
using CPRMeter.Services.Interfaces;
using Xamarin.Essentials;
using Zalrevel.Ble;
using Zalrevel.Ble.CprMeter;
using Zalrevel.Events.Models.Common;
using Device = Zalrevel.Ble.Device;

namespace CPRMeter.Services
{
    /// <summary>
    /// Finds CPR meters, keeps the one connection the app has, and turns the session files stored
    /// on the meter into CprSession objects.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        /// <summary>
        /// A compression whose release depth stays above this did not release fully (mm).
        /// </summary>
        private const double FullReleaseDepthMm = 5;
        /// <summary>
        /// How long each scan in RefreshDevicesListAsync listens, in ms.
        /// </summary>
        private const int ScanDurationMs = 1500;

        /// <summary>
        /// Set by ConnectToDeviceAsync before the connect attempt, so it stays the current device
        /// even when that attempt fails; GetDevice, GetCurrentDeviceInfo and GetFullSession all
        /// read it.
        /// </summary>
        private Device _currentDevice;
        /// <summary>
        /// Duration of the last successful ConnectAsync, reported by GetCurrentDeviceInfo; a failed
        /// attempt leaves the previous value.
        /// </summary>
        private long _timeToConnectMs;

        /// <summary>
        /// Bound list of found meters; RefreshDevicesListAsync edits it in place, so existing
        /// BleDevice wrappers are kept rather than rebuilt.
        /// </summary>
        public ObservableCollection<BleDevice> Devices { get; } = new ObservableCollection<BleDevice>();

        /// <summary>
        /// Raised when the connected meter drops the connection without DisconnectAsync.
        /// </summary>
        public event EventHandler DeviceDisconnected;

        public Device GetDevice()
        {
            return _currentDevice;
        }

        public async Task<List<Device>> RefreshDevicesListAsync(bool isConnected)
        {
            var found = (await Scanner.Instance.ScanAsync(ScanDurationMs)).ToList();
            // When connected, the current device is put first if the scan did not return it, so it
            // stays listed; with isConnected false the result is exactly what the scan found.
            if (isConnected && _currentDevice != null && !found.Contains(_currentDevice))
                found.Insert(0, _currentDevice);

            // Entries whose device was not found are removed, matched by the Device's own
            // equality; ToList copies the matches first because Devices changes inside the loop.
            foreach (var item in Devices.Where(i => !found.Contains(i.Device)).ToList())
                Devices.Remove(item);
            // Only found devices without an entry get a new BleDevice, so a meter seen in two
            // scans keeps one entry.
            foreach (var device in found.Where(d => Devices.All(i => i.Device != d)))
                Devices.Add(new BleDevice(device));

            // Returns the scan list, with the current device possibly inserted, not the Devices
            // collection.
            return found;
        }

        public async Task<bool> ConnectToDeviceAsync(Device device)
        {
            if (device == null)
                return false;

            // The handler moves only when the device changes, so reconnecting the same device adds
            // no second ConnectionLost subscription, and a drop on the previous device is no
            // longer reported.
            if (_currentDevice != device)
            {
                if (_currentDevice != null)
                    _currentDevice.ConnectionLost -= OnConnectionLost;
                device.ConnectionLost += OnConnectionLost;
                _currentDevice = device;
            }

            // Times only ConnectAsync; the preference writes below are not included.
            var stopwatch = Stopwatch.StartNew();
            try
            {
                await device.ConnectAsync();
            }
            catch (Exception e)
            {
                // Any exception from ConnectAsync is tracked and turned into false; the
                // preferences and _timeToConnectMs keep what the previous connection left.
                AnalyticService.TrackDeviceConnectionError("Connect", e.Message, e.StackTrace);
                return false;
            }
            _timeToConnectMs = stopwatch.ElapsedMilliseconds;

            // These are what ConnectViewModel shows (name, battery) and compares (firmware
            // version) after a connect; null serial numbers and software revisions are stored as
            // empty strings.
            Preferences.Set(ApplicationPreferences.DeviceName, device.Name);
            Preferences.Set(ApplicationPreferences.CPRmeterSerialNumber, device.SerialNumber ?? string.Empty);
            Preferences.Set(ApplicationPreferences.FirmwareVersion, device.FirmwareRevision);
            Preferences.Set(ApplicationPreferences.SoftwareRevision, device.SoftwareRevision ?? string.Empty);
            // Cast to double because ConnectViewModel reads it with a double default of 0.0.
            Preferences.Set(ApplicationPreferences.BatteryLevelPercent, (double)device.BatteryLevel);

            AnalyticService.TrackDeviceConnectedEvent(GetCurrentDeviceInfo());
            return true;
        }

        public async Task<bool> DisconnectAsync(Device device)
        {
            if (device == null)
                return false;

            // Tracked with true here and with false in OnConnectionLost, which keeps a requested
            // disconnect apart from a dropped one.
            await device.DisconnectAsync();
            AnalyticService.TrackDeviceDisconnectedEvent(device, true);
            return true;
        }

        private void OnConnectionLost(object sender, EventArgs e)
        {
            // sender is the Device that raised ConnectionLost; only the current device has this
            // handler attached.
            AnalyticService.TrackDeviceDisconnectedEvent((Device)sender, false);
            DeviceDisconnected?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no current device an empty Manikin is returned instead of null; the device Id
        /// serves as both Uid and HostAddress.
        /// </summary>
        public Manikin GetCurrentDeviceInfo()
        {
            var device = _currentDevice;
            if (device == null)
                return new Manikin();

            return new Manikin
            {
                Uid = device.Id,
                Name = device.Name,
                SerialNumber = device.SerialNumber,
                Type = device.DeviceType.ToString(),
                ConnectionType = "BLE",
                HostAddress = device.Id,
                MainApplicationVersion = device.FirmwareRevision,
                TimeToConnectMs = _timeToConnectMs
            };
        }

        public async Task<List<CprSession>> GetSimpleDataSessions(Device device)
        {
            // A missing or disconnected device gives an empty list instead of an exception.
            if (device == null || !device.IsConnected)
                return new List<CprSession>();

            var summaries = await device.ReadSummaryFilesAsync();
            // Sessions built here carry only the meter's summary figures and empty Compressions
            // and Pauses.
            return summaries.Select(i => ToSession(device, i)).ToList();
        }

        public async Task<bool> RemoveSession(BleDevice connectedDevice, string episodeFolderName)
        {
            // Only the wrapped Device is used; any failure while deleting, an exception included,
            // returns false.
            var device = connectedDevice?.Device;
            if (device == null)
                return false;

            try
            {
                return await device.DeleteSessionAsync(episodeFolderName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the session's compression records from the meter and computes its figures.
        /// Returns null when the meter can't be read (not connected, session gone).
        /// </summary>
        public async Task<CprSession> GetFullSession(CprSession session)
        {
            var device = _currentDevice;
            if (session == null || device == null)
                return null;

            try
            {
                // A session built by ToSession already holds its summary file; otherwise the
                // summaries are read again and matched by EpisodeFolderName, and a folder no
                // longer on the meter gives null.
                var summary = session.SummaryFile
                    ?? (await device.ReadSummaryFilesAsync()).FirstOrDefault(i => i.EpisodeFolderName == session.EpisodeFolderName);
                if (summary == null)
                    return null;

                var records = await device.ReadSessionRecordsAsync(summary.EpisodeFolderName);
                // A new session is built from the summary rather than filled into the one passed
                // in, so values set on that object are not carried over.
                var fullSession = ToSession(device, summary);
                CalculateStatistics(fullSession, records);
                return fullSession;
            }
            catch (Exception)
            {
                // A failed read or parse gives null, the same as a missing session.
                return null;
            }
        }

        private static CprSession ToSession(Device device, CprMeterSummaryFile summary)
        {
            // A stop time before the start would give a negative duration, so it is clamped to
            // zero, and SessionTime and the statistics then use 0.
            var duration = summary.SessionStopDateTime - summary.SessionStartDateTime;
            if (duration < TimeSpan.Zero)
                duration = TimeSpan.Zero;

            // The Id joins the serial number (or the device Id when the summary has none), the
            // folder name and the start in Unix seconds; e.g. serial A1, folder E7 and a start
            // 1000 s after the epoch give "A1-E7-1000". The counts copied from the summary are
            // overwritten by CalculateStatistics when records are read.
            return new CprSession
            {
                Id = $"{summary.CPRmeterSerialNumber ?? device.Id}-{summary.EpisodeFolderName}-{summary.SessionStartDateTime.ToUnixTimeSeconds()}",
                DeviceName = device.Name,
                DeviceNumber = summary.CPRmeterSerialNumber,
                SessionStartDateTime = summary.SessionStartDateTime,
                SessionEndTime = summary.SessionStopDateTime,
                DurationTime = duration,
                SessionTime = (int)duration.TotalMilliseconds,
                EpisodeFolderName = summary.EpisodeFolderName,
                EpisodeId = summary.EpisodeId,
                VolumeNumber = summary.VolumeNumber,
                SummaryDataFile = summary.SummaryDataFile,
                SummaryFile = summary,
                StartTime = summary.StartTime,
                StopTime = summary.StopTime,
                CompressionInactivityPercent = summary.CompressionInactivityPercent,
                NumCompressionTotal = summary.NumCompressionTotal,
                NumCompressionCorrectRelease = summary.NumCompressionCorrectRelease,
                NumCompressionAdequateDepth = summary.NumCompressionAdequateDepth,
                NumCompressionAdequateRate = summary.NumCompressionAdequateRate,
                NumCompressionWithRateInfo = summary.NumCompressionWithRateInfo,
                NoOfCompressions = summary.NumCompressionTotal,
                Pauses = new List<CompressionInactivity>(),
                Compressions = new List<CompressionEventModel>(),
                SessionState = SessionState.Download
            };
        }

        /// <summary>
        /// Counts and percentages of the compressions, their means, and the pauses (gaps longer
        /// than AppConstants.PauseThresholdMs, also before the first and after the last compression). Times
        /// are in ms from the session start.
        /// </summary>
        private static void CalculateStatistics(CprSession session, List<CprMeterSessionFileRecord> records)
        {
            // Sorted by TimeOffsetMs because the pause loop below needs the records in time order.
            records = records.OrderBy(i => i.TimeOffsetMs).ToList();
            var count = records.Count;

            // IncompleteRelease is the exact opposite of IsCorrectRelease below, so a release
            // depth of exactly 5 mm counts as a full release.
            session.Compressions = records.Select(i => new CompressionEventModel
            {
                StartTime = i.TimeOffsetMs,
                TimeToPeak = i.TimeToPeakMs,
                TimeToStop = i.TimeToStopMs,
                MaxCompressionDepth = i.DepthMm,
                ReleaseDepth = i.ReleaseDepthMm,
                PeakForce = i.PeakForce,
                ReleaseForce = i.ReleaseForce,
                CompressionRate = i.Rate,
                HandPosition = i.HandPosition,
                IncompleteRelease = i.ReleaseDepthMm > FullReleaseDepthMm
            }).ToList();

            bool IsCorrectRelease(CprMeterSessionFileRecord i) => i.ReleaseDepthMm <= FullReleaseDepthMm;
            bool IsAdequateDepth(CprMeterSessionFileRecord i) => i.DepthMm >= AppConstants.CompressionLowerLimit && i.DepthMm <= AppConstants.CompressionUpperLimit;
            bool IsAdequateRate(CprMeterSessionFileRecord i) => i.Rate >= AppConstants.RateLimitLowerValueConst && i.Rate <= AppConstants.RateLimitUpperValueConst;

            var correctRelease = records.Count(IsCorrectRelease);
            var adequateDepth = records.Count(IsAdequateDepth);
            var adequateRate = records.Count(IsAdequateRate);
            // Uses Math.Round's default midpoint-to-even rule, e.g. 33 of 40 is 82.5 and becomes
            // 82; with no records the result is 0 instead of a division by zero.
            int Percent(int part) => count == 0 ? 0 : (int)Math.Round(part * 100.0 / count);

            session.NoOfCompressions = count;
            session.NumCompressionTotal = (short)count;
            session.NumCompressionCorrectRelease = (short)correctRelease;
            session.NumCompressionAdequateDepth = (short)adequateDepth;
            session.NumCompressionAdequateRate = (short)adequateRate;
            // A record counts as having rate information only when its Rate is above zero.
            session.NumCompressionWithRateInfo = (short)records.Count(i => i.Rate > 0);

            // The release percentage is kept as text, while the rate percentage goes as a number
            // into both GoodRate and CompressionGoodRatePercentage.
            session.GoodRelease = Percent(correctRelease).ToString(CultureInfo.InvariantCulture);
            session.GoodRate = Percent(adequateRate);
            session.CompressionGoodRatePercentage = Percent(adequateRate);

            // The mean rate averages only records with a rate, so records with Rate 0 don't pull
            // it down; the depth and force means use all records.
            var rated = records.Where(i => i.Rate > 0).ToList();
            session.MeanDepth = (count == 0 ? 0 : records.Average(i => i.DepthMm)).ToString("0", CultureInfo.InvariantCulture);
            session.MeanRate = (rated.Count == 0 ? 0 : rated.Average(i => i.Rate)).ToString("0", CultureInfo.InvariantCulture);
            session.MeanForce = (count == 0 ? 0 : records.Average(i => i.PeakForce)).ToString("0.0", CultureInfo.InvariantCulture);

            // Session length comes from the DurationTime set in ToSession, so a clamped duration
            // of zero gives no trailing pause and a compression fraction of 0.
            var sessionMs = (long)session.DurationTime.TotalMilliseconds;
            var pauses = new List<CompressionInactivity>();
            // Starts at 0, so a gap between the session start and the first compression is also a
            // pause.
            long previousEnd = 0;
            foreach (var record in records)
            {
                // A gap counts only when it is strictly longer than the threshold; e.g. a
                // compression ending at 3000 ms followed by one starting at 3000 ms plus the
                // threshold plus 1 ms adds a pause that starts at 3000 ms.
                if (record.TimeOffsetMs - previousEnd > AppConstants.PauseThresholdMs)
                    pauses.Add(new CompressionInactivity { StartTime = previousEnd, InactivityDuration = record.TimeOffsetMs - previousEnd });
                // Max keeps the latest end seen, so a short compression inside a longer one
                // doesn't move the end backwards and create a false gap.
                previousEnd = Math.Max(previousEnd, record.TimeOffsetMs + record.TimeToStopMs);
            }
            // The time from the last compression's end up to the session length is a trailing
            // pause under the same rule.
            if (sessionMs - previousEnd > AppConstants.PauseThresholdMs)
                pauses.Add(new CompressionInactivity { StartTime = previousEnd, InactivityDuration = sessionMs - previousEnd });

            var pauseMs = pauses.Sum(i => i.InactivityDuration);
            session.Pauses = pauses;
            session.SessionTime = (int)sessionMs;
            session.PauseTime = (int)pauseMs;
            // Clamped at zero in case the pauses exceed the session length; e.g. 60000 ms with
            // 12000 ms of pauses gives 48000 ms of compression and a fraction of 80.
            session.CompressionTime = (int)Math.Max(0, sessionMs - pauseMs);
            session.CompressionFraction = sessionMs == 0 ? 0 : (int)Math.Round(session.CompressionTime * 100.0 / sessionMs);
            // Integer division: pauses of 3000 and 4001 ms give a mean of 3500.
            session.MeanPause = pauses.Count == 0 ? 0 : (int)(pauseMs / pauses.Count);
        }
    }
}

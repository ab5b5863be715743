// Stand-in for Zalrevel.Ble (not served here): one simulated CPR meter, written from the app's calls
// (FirmwareUpdateViewModel, ManikinFirmwareInfo, IDeviceManager). Its state lives in memory for the rest of
// the run: deleted sessions stay deleted and an installed package's version stays the meter's version.
// Reads, deletes and installs need a connection; connecting fails while Scanner.IsBluetoothOn is false.
// Events are raised on a pool thread (or on the thread that turns Bluetooth off).
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Zalrevel.Ble.Abstraction;
using Zalrevel.Ble.Constants.Enums;
using Zalrevel.Ble.CprMeter;
using Zalrevel.Ble.Firmware;
using Zalrevel.Ble.ServiceDefinitions;

namespace Zalrevel.Ble
{
    public class Device : IDevice
    {
        private readonly object _lock = new object();
        private readonly MeterSpec _spec;
        private readonly Dictionary<FirmwareModuleType, Version> _firmware = new Dictionary<FirmwareModuleType, Version>();
        private readonly List<(CprMeterSummaryFile Summary, List<CprMeterSessionFileRecord> Records)> _sessions;
        private int _failInstalls;
        private int _dropsLeft;
        private int _failReconnects;
        private int _connection;

        internal Device(MeterSpec spec)
        {
            _spec = spec;
            Id = spec.Id ?? spec.SerialNumber ?? spec.Name;
            Name = spec.Name;
            SerialNumber = spec.SerialNumber;
            BatteryLevel = spec.BatteryLevel;
            SoftwareRevision = spec.SoftwareRevision;
            foreach (var pair in spec.Firmware ?? new Dictionary<string, string>())
            {
                if (Enum.TryParse(pair.Key, true, out FirmwareModuleType module) && Version.TryParse(pair.Value, out var version))
                {
                    _firmware[module] = version;
                }
            }

            _sessions = (spec.Sessions ?? new List<SessionSpec>()).Select((s, i) =>
            {
                var records = s.ToRecords();
                return (s.ToSummary(spec, i, records), records);
            }).ToList();
            _failInstalls = spec.FailInstalls;
            _dropsLeft = spec.DropAfterSeconds > 0 ? 1 : 0;
        }

        public string Id { get; }
        public string Name { get; }
        public string SerialNumber { get; }
        public int BatteryLevel { get; }
        public string SoftwareRevision { get; }
        public ZalrevelDeviceType DeviceType => ZalrevelDeviceType.Zalrevel_CPR_Meter;
        public bool IsConnected { get; private set; }
        public bool IsInDfuMode { get; private set; }

        /// <summary>
        /// The application (MainBoard) firmware version as text, e.g. "1.4.31068.184".
        /// </summary>
        public string FirmwareRevision => MainBoardVersion.ToString();

        /// <summary>
        /// Raised when the connection drops without DisconnectAsync (the meter dropped it or Bluetooth went off).
        /// </summary>
        public event EventHandler ConnectionLost;

        private Version MainBoardVersion
        {
            get
            {
                lock (_lock)
                {
                    return _firmware.TryGetValue(FirmwareModuleType.MainBoard, out var v) ? v : new Version(0, 0, 0, 0);
                }
            }
        }

        public async Task ConnectAsync()
        {
            await Task.Delay(200);
            int connection;
            lock (_lock)
            {
                if (!Scanner.IsBluetoothOn)
                {
                    throw new InvalidOperationException("Bluetooth is off");
                }

                if (IsConnected)
                {
                    return;
                }

                if (_failReconnects > 0)
                {
                    _failReconnects--;
                    throw new TimeoutException($"{Name} did not answer");
                }

                IsConnected = true;
                connection = ++_connection;
            }

            if (_dropsLeft > 0)
            {
                _ = DropLaterAsync(connection);
            }
        }

        public async Task DisconnectAsync()
        {
            await Task.Delay(50);
            Drop(false);
        }

        private async Task DropLaterAsync(int connection)
        {
            await Task.Delay(TimeSpan.FromSeconds(_spec.DropAfterSeconds));
            lock (_lock)
            {
                if (!IsConnected || connection != _connection || IsInDfuMode || _dropsLeft <= 0)
                {
                    return;
                }

                _dropsLeft--;
                _failReconnects = _spec.FailReconnects;
            }

            Drop(true);
        }

        internal void Drop(bool lost)
        {
            lock (_lock)
            {
                if (!IsConnected)
                {
                    return;
                }

                IsConnected = false;
                _connection++;
            }

            if (lost)
            {
                ConnectionLost?.Invoke(this, EventArgs.Empty);
            }
        }

        private async Task TalkAsync(int delayMs = 100)
        {
            await Task.Delay(delayMs);
            if (!IsConnected)
            {
                throw new InvalidOperationException($"{Name} is not connected");
            }
        }

        public async Task<IEnumerable<FirmwareInformation>> ReadFirmwareInformationAsync()
        {
            await TalkAsync();
            lock (_lock)
            {
                return _firmware.Select(p => new FirmwareInformation { FirmwareModuleType = p.Key, Version = p.Value }).ToList();
            }
        }

        public async Task<bool> HasServiceAsync(Guid serviceId)
        {
            await TalkAsync(20);
            return serviceId == AedLinkServiceDefinition.Id && _spec.HasAedLinkService;
        }

        /// <summary>
        /// Compares the meter's application (MainBoard) version with the newest package registered in
        /// FirmwarePackages for its device type.
        /// </summary>
        public FirmwareUpdateState FirmwareUpdateState
        {
            get
            {
                var newest = FirmwarePackages.Newest(DeviceType)?.Version;
                var current = MainBoardVersion;
                if (newest == null || newest <= current)
                {
                    return FirmwareUpdateState.UpToDate;
                }

                return newest.Major != current.Major || newest.Minor != current.Minor
                    ? FirmwareUpdateState.UpdateNeeded
                    : FirmwareUpdateState.UpdateAvailable;
            }
        }

        /// <summary>
        /// The application (MainBoard) module with the newest registered package for this meter.
        /// </summary>
        public FirmwareModule GetNextModuleToUpdate() =>
            new FirmwareModule(this, FirmwareModuleType.MainBoard, MainBoardVersion, FirmwarePackages.Newest(DeviceType));

        /// <summary>
        /// Opens the package's zip, reports progress on the installation's DfuInstallation over about
        /// 1.5 s, then makes the package's version the meter's and restarts it (the connection drops).
        /// Throws (and faults the DFU task) when not connected, when the connection or Bluetooth goes
        /// away, or when the meter is set to fail.
        /// </summary>
        public async Task RunFirmwareInstallationAsync(FirmwareInstallation installation)
        {
            if (installation == null)
            {
                throw new ArgumentNullException(nameof(installation));
            }

            var dfu = installation.DfuInstallation;
            try
            {
                if (installation.Module.Device != this)
                {
                    throw new InvalidOperationException("The installation belongs to another device");
                }

                await TalkAsync(50);
                IsInDfuMode = true;
                using (var stream = installation.Package.OpenStream())
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    _ = zip.Entries.Count;
                }

                bool fails;
                lock (_lock)
                {
                    fails = _failInstalls > 0;
                    if (fails)
                    {
                        _failInstalls--;
                    }
                }

                for (var step = 1; step <= 20; step++)
                {
                    await Task.Delay(75);
                    if (!Scanner.IsBluetoothOn || !IsConnected)
                    {
                        throw new InvalidOperationException($"Connection to {Name} lost during the firmware transfer");
                    }

                    if (fails && step == 10)
                    {
                        throw new InvalidOperationException($"{Name} rejected the firmware image");
                    }

                    dfu.ReportProgress(step * 5);
                }

                lock (_lock)
                {
                    _firmware[installation.Module.ModuleType] = installation.Package.Version;
                }

                // The meter restarts into the new firmware: the connection drops (no ConnectionLost) and the
                // app connects again.
                Drop(false);
                dfu.Complete();
            }
            catch (Exception e)
            {
                dfu.Fail(e);
                throw;
            }
            finally
            {
                IsInDfuMode = false;
            }
        }

        /// <summary>
        /// The summaries of the sessions stored on the meter (copies), oldest first.
        /// </summary>
        public async Task<List<CprMeterSummaryFile>> ReadSummaryFilesAsync()
        {
            await TalkAsync();
            var firmware = FirmwareRevision;
            lock (_lock)
            {
                return _sessions.Select(s =>
                {
                    var copy = s.Summary.Clone();
                    copy.FirmwareVersionCPRmeter = firmware;
                    return copy;
                }).ToList();
            }
        }

        /// <summary>
        /// The compression records of one stored session (copies); throws KeyNotFoundException when the
        /// meter has no session with that episode folder name.
        /// </summary>
        public async Task<List<CprMeterSessionFileRecord>> ReadSessionRecordsAsync(string episodeFolderName)
        {
            await TalkAsync(300);
            lock (_lock)
            {
                var session = _sessions.FirstOrDefault(s => s.Summary.EpisodeFolderName == episodeFolderName);
                if (session.Summary == null)
                {
                    throw new KeyNotFoundException($"{Name} has no session {episodeFolderName}");
                }

                return session.Records.Select(r => r.Clone()).ToList();
            }
        }

        /// <summary>
        /// Deletes one stored session; false when the meter has no session with that name.
        /// </summary>
        public async Task<bool> DeleteSessionAsync(string episodeFolderName)
        {
            await TalkAsync();
            lock (_lock)
            {
                return _sessions.RemoveAll(s => s.Summary.EpisodeFolderName == episodeFolderName) > 0;
            }
        }

        public override string ToString() => Name;
    }
}

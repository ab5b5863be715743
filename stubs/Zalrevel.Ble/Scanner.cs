// Stand-in for Zalrevel.Ble (not served here): the scanner, finding the simulated CPR meters listed in the
// JSON file named by the environment variable CPRMETER_DEVICES (README.md). The file is read when a scan
// starts (or a device is waited for) and read again only when its path or write time changes; until then
// each meter stays the same Device object, keeping its state. Scanner does not look at Android: the host
// sets IsBluetoothOn; while it is false nothing is found, connects fail and connected meters drop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zalrevel.Ble
{
    public class Scanner
    {
        public const string DevicesFileVariable = "CPRMETER_DEVICES";

        private static bool _isBluetoothOn = true;
        private static int _bluetoothOffCount;
        private readonly object _lock = new object();
        private List<Device> _meters = new List<Device>();
        private string _loadedKey;

        public static Scanner Instance { get; } = new Scanner();

        public static bool IsBluetoothOn
        {
            get => _isBluetoothOn;
            set
            {
                if (_isBluetoothOn == value)
                {
                    return;
                }

                _isBluetoothOn = value;
                if (!value)
                {
                    _bluetoothOffCount++;
                    foreach (var device in Instance.KnownDevices())
                    {
                        device.Drop(true);
                    }
                }
            }
        }

        /// <summary>
        /// Scans for the given time and returns the meters of the file; nothing when Bluetooth is off
        /// at the start or goes off during the scan.
        /// </summary>
        public async Task<IReadOnlyList<Device>> ScanAsync(int durationMs = 1000)
        {
            var offCount = _bluetoothOffCount;
            var meters = IsBluetoothOn ? KnownDevices() : new List<Device>();
            await Task.Delay(durationMs);
            return offCount == _bluetoothOffCount ? meters : new List<Device>();
        }

        /// <summary>
        /// Waits until the meter with this id (Bluetooth address) can be seen; timeout in ms, -1 waits
        /// without end. Returns null when the time runs out.
        /// </summary>
        public async Task<Device> WaitForDeviceToAppearAsync(string id, int timeout)
        {
            var until = timeout < 0 ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeout);
            while (true)
            {
                if (IsBluetoothOn)
                {
                    var device = KnownDevices().FirstOrDefault(d => string.Equals(d.Id, id, StringComparison.OrdinalIgnoreCase));
                    if (device != null)
                    {
                        return device;
                    }
                }

                if (DateTime.UtcNow >= until)
                {
                    return null;
                }

                await Task.Delay(100);
            }
        }

        private List<Device> KnownDevices()
        {
            var path = Environment.GetEnvironmentVariable(DevicesFileVariable);
            var exists = !string.IsNullOrEmpty(path) && File.Exists(path);
            var key = exists ? path + "|" + File.GetLastWriteTimeUtc(path).Ticks : null;
            lock (_lock)
            {
                if (key == _loadedKey)
                {
                    return _meters.ToList();
                }
            }

            var meters = new List<Device>();
            if (exists)
            {
                try
                {
                    meters = MetersFile.Read(path).Select(spec => new Device(spec)).ToList();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"{DevicesFileVariable}: cannot read {path}: {e.Message}");
                }
            }

            lock (_lock)
            {
                _loadedKey = key;
                _meters = meters;
                return _meters.ToList();
            }
        }
    }
}

// Stand-in for Zalrevel.Ble (not served here): firmware packages, modules and installations, written from
// FirmwareUpdateViewModel and 003's Packages.cs. A package's zip is an embedded resource of the given
// assembly, opened only when it is installed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Zalrevel.Ble.Constants.Enums;
using Zalrevel.Dfu;

namespace Zalrevel.Ble.Firmware
{
    public class ZalrevelFirmwarePackage
    {
        public ZalrevelFirmwarePackage(Assembly assembly, string zipName, ZalrevelDeviceType deviceType,
            FirmwarePackageType packageType, Version version)
        {
            Assembly = assembly;
            ZipName = zipName;
            Version = version;
            CompatibleDeviceTypes = new[] { deviceType };
        }

        public Assembly Assembly { get; }
        public string ZipName { get; }
        public Version Version { get; }
        public IReadOnlyList<ZalrevelDeviceType> CompatibleDeviceTypes { get; }

        /// <summary>
        /// Opens the embedded zip: the manifest resource whose name ends with the zip name.
        /// </summary>
        public Stream OpenStream()
        {
            var name = Assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == ZipName || n.EndsWith("." + ZipName, StringComparison.Ordinal) || n.EndsWith("/" + ZipName, StringComparison.Ordinal));
            if (name == null)
            {
                throw new FileNotFoundException($"Firmware package {ZipName} is not embedded in {Assembly.GetName().Name}");
            }

            return Assembly.GetManifestResourceStream(name);
        }

        public override string ToString() => $"{ZipName} ({Version})";
    }

    /// <summary>
    /// The packages a device's update state and next module are computed from.
    /// </summary>
    public static class FirmwarePackages
    {
        private static readonly List<ZalrevelFirmwarePackage> _packages = new List<ZalrevelFirmwarePackage>();

        public static IReadOnlyList<ZalrevelFirmwarePackage> All
        {
            get
            {
                lock (_packages)
                {
                    return _packages.ToArray();
                }
            }
        }

        public static void Clear()
        {
            lock (_packages)
            {
                _packages.Clear();
            }
        }

        public static void Add(params ZalrevelFirmwarePackage[] packages)
        {
            lock (_packages)
            {
                _packages.AddRange(packages.Where(p => p != null && !_packages.Contains(p)));
            }
        }

        internal static ZalrevelFirmwarePackage Newest(ZalrevelDeviceType deviceType) =>
            All.Where(p => p.CompatibleDeviceTypes.Contains(deviceType)).OrderByDescending(p => p.Version).FirstOrDefault();
    }

    /// <summary>
    /// One firmware module as read from a meter.
    /// </summary>
    public class FirmwareInformation
    {
        public FirmwareModuleType FirmwareModuleType { get; set; }
        public Version Version { get; set; }
    }

    /// <summary>
    /// A module of one device and the newest registered package for it (null when none is).
    /// </summary>
    public class FirmwareModule
    {
        internal FirmwareModule(Device device, FirmwareModuleType moduleType, Version currentVersion, ZalrevelFirmwarePackage package)
        {
            Device = device;
            ModuleType = moduleType;
            CurrentVersion = currentVersion;
            Package = package;
        }

        internal Device Device { get; }
        public ZalrevelDeviceType DeviceType => Device.DeviceType;
        public FirmwareModuleType ModuleType { get; }
        public Version CurrentVersion { get; }
        public ZalrevelFirmwarePackage Package { get; }
        public bool IsUpdateAvailable => Package != null && Package.Version > CurrentVersion;
    }

    public class FirmwareInstallation
    {
        private FirmwareInstallation(FirmwareModule module)
        {
            Module = module;
            DfuInstallation = new SharedDfuInstallation();
        }

        public FirmwareModule Module { get; }
        public ZalrevelFirmwarePackage Package => Module.Package;
        public SharedDfuInstallation DfuInstallation { get; }

        /// <summary>
        /// Null when there is no package to install for the module.
        /// </summary>
        public static FirmwareInstallation ForModule(FirmwareModule module) =>
            module?.Package == null ? null : new FirmwareInstallation(module);
    }
}

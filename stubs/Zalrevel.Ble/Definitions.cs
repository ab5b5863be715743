// Stand-in for Zalrevel.Ble (the meter maker's BLE library, not served here): enums, the device abstraction,
// service ids and the small types the app names, written from its callers.
using System;
using System.Threading.Tasks;

namespace Zalrevel.Ble.Constants.Enums
{
    public enum ZalrevelDeviceType
    {
        Unknown,
        Zalrevel_CPR_Meter
    }

    public enum FirmwarePackageType
    {
        Application
    }

    public enum FirmwareModuleType
    {
        MainBoard,
        BluetoothLowEnergy,
        Library
    }

    /// <summary>
    /// UpdateNeeded: a registered package has a higher major or minor version than the meter;
    /// UpdateAvailable: only a higher build or revision; UpToDate: nothing newer is registered.
    /// </summary>
    public enum FirmwareUpdateState
    {
        UpToDate,
        UpdateAvailable,
        UpdateNeeded
    }
}

namespace Zalrevel.Ble.Abstraction
{
    public interface IDevice
    {
        string Id { get; }
        string Name { get; }
        bool IsConnected { get; }
        Task ConnectAsync();
        Task DisconnectAsync();
    }
}

namespace Zalrevel.Ble.ServiceDefinitions
{
    public static class AedLinkServiceDefinition
    {
        public static Guid Id { get; } = new Guid("5a1e0001-aed1-4c1e-9d2a-000000000001");
    }
}

namespace Zalrevel.Ble.ServiceDefinitions.Session
{
    public class Scoring
    {
        public float TotalScore { get; set; }
    }

    public class AdditionalScoring
    {
    }

    public class EpisodeDuration
    {
    }
}

namespace Zalrevel.Ble.Maintenance
{
    public class MaintenanceOperationState
    {
    }
}

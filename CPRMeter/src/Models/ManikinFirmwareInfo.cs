/*
 * Holds the version strings shown for a connected manikin's firmware modules. UpdateInfo reads the
 * module list from the device once and picks each version by module type, falling back to the
 * "Unknown" text. Until UpdateInfo runs, every version reads "Unknown" and the AED skin version is
 * empty.
 */
using System.Linq;
using System.Threading.Tasks;
using Zalrevel.Ble;
using Zalrevel.Ble.Constants.Enums;
using Zalrevel.Ble.ServiceDefinitions;

namespace CPRMeter.Models
{
    public class ManikinFirmwareInfo
    {
        private const string UnknownVersionString = "Unknown";

        public bool HasAvailableUpdates { get; set; }

        /// <summary>
        /// A null device returns at once and leaves the earlier values in place. The module
        /// versions are assigned together after the first read, and the AED value changes only
        /// after the second device query completes.
        /// </summary>
        public async Task UpdateInfo(Device device)
        {
            if (device == null)
                return;

            var firmwareInfos = await device.ReadFirmwareInformationAsync();
            // A null list and a missing module both give the fallback text. If several entries
            // share one module type, the first one wins.
            MainBoardAppVersion = firmwareInfos?.FirstOrDefault(m => m.FirmwareModuleType == FirmwareModuleType.MainBoard)?.Version.ToString() ?? UnknownVersionString;
            BLEAppVersion = firmwareInfos?.FirstOrDefault(m => m.FirmwareModuleType == FirmwareModuleType.BluetoothLowEnergy)?.Version.ToString() ?? UnknownVersionString;
            CPRAppVersion = firmwareInfos?.FirstOrDefault(m => m.FirmwareModuleType == FirmwareModuleType.MainBoard)?.Version.ToString() ?? UnknownVersionString;
            CPRBootloader = UnknownVersionString;
            LibVersion = firmwareInfos?.FirstOrDefault(m => m.FirmwareModuleType == FirmwareModuleType.Library)?.Version.ToString() ?? UnknownVersionString;

            var hasAedLinkService = await device.HasServiceAsync(AedLinkServiceDefinition.Id);
            // An empty string marks a manikin without the AED link service, while "Unknown" marks
            // one that has it.
            AEDSkinAppVersion = hasAedLinkService ? UnknownVersionString : string.Empty;
        }

        public string MainBoardAppVersion { get; set; } = UnknownVersionString;

        public string BLEAppVersion { get; set; } = UnknownVersionString;

        public string CPRBootloader { get; set; } = UnknownVersionString;

        public string CPRAppVersion { get; set; } = UnknownVersionString;

        public string LibVersion { get; set; } = UnknownVersionString;

        public string AEDSkinAppVersion { get; set; } = string.Empty;
    }
}

/*
 * Firmware update states numbered 0 to 2; FirmwareUpdate is the default value.
 */
namespace CPRMeter.Enums
{
    public enum FirmwareUpdateState
    {
        FirmwareUpdate = 0,
        FirmwareUpdating = 1,
        FirmwareUpdateFailed = 2
    }
}

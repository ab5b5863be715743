/*
 * Plain data holders for a connected manikin and its device: DeviceModel groups the Bluetooth
 * device, generated ids, connection timing and firmware details, and ManikinDeviceInfo holds the
 * manikin's serial number, counters, battery and firmware list. Both info objects and the firmware
 * list start as empty instances, so callers can fill them without null checks.
 */
using System.Collections.Generic;
using Zalrevel.Ble;
using Zalrevel.Life.Charts.Interfaces;
using Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.DeviceInfo;
using Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.LifeTimeData;
using Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.Models.LifeTime;

namespace CPRMeter.Models
{
    public class DeviceModel
    {
        public Device Device { get; set; }
        public string GeneratedDeviceId { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// Initialised to an empty object; it is null only if a caller assigns null.
        /// </summary>
        public ManikinDeviceInfo DeviceInfo { get; set; } = new ManikinDeviceInfo();
        public ManikinFirmwareInfo FirmwareInfo { get; set; } = new ManikinFirmwareInfo();
        public long TimeToConnectionInMs { get; set; }
    }

    public class ManikinDeviceInfo : IManikinInfo
    {
        public string ManikinType { get; set; }
        public string SerialNumber { get; set; }
        public string TotalComperssions { get; set; }
        public string TotalVentilations { get; set; }
        public double BatteryLevel { get; set; }
        public byte WarningFeedbackTimeoutInSeconds { get; set; }
        /// <summary>
        /// Starts as an empty list, so adding firmware entries needs no allocation first.
        /// </summary>
        public List<IHardwareCanInfo> FirmwareVersion { get; set; } = new List<IHardwareCanInfo>();
        public ILifetimeData LifetimeData { get; set; } = new LifeTimeData();
    }
}

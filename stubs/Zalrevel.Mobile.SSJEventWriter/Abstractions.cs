// Stand-in for Zalrevel.Mobile.SSJEventWriter (the meter maker's session-file writer, not served here):
// the interfaces the app's ManikinDeviceInfo and SessionPauseCustomEvent implement (Models/DeviceModel.cs,
// Models/SessionPauseCustomEvent.cs).
using System.Collections.Generic;
using Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.LifeTimeData;

namespace Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.DeviceInfo
{
    public interface IHardwareCanInfo
    {
    }

    public interface IManikinInfo
    {
        string ManikinType { get; set; }
        string SerialNumber { get; set; }
        string TotalComperssions { get; set; }
        string TotalVentilations { get; set; }
        double BatteryLevel { get; set; }
        byte WarningFeedbackTimeoutInSeconds { get; set; }
        List<IHardwareCanInfo> FirmwareVersion { get; set; }
        ILifetimeData LifetimeData { get; set; }
    }
}

namespace Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.LifeTimeData
{
    public interface ILifetimeData
    {
    }
}

namespace Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.Models.LifeTime
{
    public class LifeTimeData : ModelAbstractions.LifeTimeData.ILifetimeData
    {
    }
}

namespace Zalrevel.Mobile.SSJEventWriter.SSJFileGenerator.ModelAbstractions.Events
{
    public interface ICustomEvent
    {
        string EventId { get; set; }
        string EventType { get; set; }
        double? StartTime { get; set; }
    }
}

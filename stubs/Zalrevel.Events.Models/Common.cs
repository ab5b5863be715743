// Stand-in for Zalrevel.Events.Models (not served here): common event parts, written from AnalyticService.
using Zalrevel.Events.Models.Enums;

namespace Zalrevel.Events.Models.Common
{
    public class Application
    {
        public string Locale { get; set; }
    }

    public class ScreenSize
    {
        public int Height { get; set; }
        public int Width { get; set; }
    }

    public class Device
    {
        public string Model { get; set; }
        public string Locale { get; set; }
        public string Manufacturer { get; set; }
        public string Os { get; set; }
        public ScreenSize ScreenSize { get; set; }
        public DeviceType Type { get; set; }
    }

    public class Manikin
    {
        public string Uid { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string Type { get; set; }
        public string ConnectionType { get; set; }
        public string HostAddress { get; set; }
        public string MainApplicationVersion { get; set; }
        public long TimeToConnectMs { get; set; }
    }

    public class TrainingSession
    {
        public long DurationMs { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public long SessionTimestampMs { get; set; }
    }
}

// Stand-in for Zalrevel.Ble (not served here): the simulated meters' file format (README.md), read with
// System.Text.Json. The summary counts are computed from the session's records.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Zalrevel.Ble.CprMeter;

namespace Zalrevel.Ble
{
    internal class MetersFile
    {
        public List<MeterSpec> Meters { get; set; } = new List<MeterSpec>();

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        public static List<MeterSpec> Read(string path)
        {
            return JsonSerializer.Deserialize<MetersFile>(File.ReadAllText(path), Options)?.Meters ?? new List<MeterSpec>();
        }
    }

    internal class MeterSpec
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string SerialNumber { get; set; }
        public int BatteryLevel { get; set; } = 100;
        public string SoftwareRevision { get; set; } = "1.0.0";
        public Dictionary<string, string> Firmware { get; set; } = new Dictionary<string, string>();
        public bool HasAedLinkService { get; set; }
        public int FailInstalls { get; set; }
        public int DropAfterSeconds { get; set; }
        public int FailReconnects { get; set; }
        public List<SessionSpec> Sessions { get; set; } = new List<SessionSpec>();
    }

    internal class SessionSpec
    {
        public string EpisodeFolderName { get; set; }
        public int? EpisodeId { get; set; }
        public DateTimeOffset Start { get; set; }
        public DateTimeOffset? Stop { get; set; }
        public List<RecordSpec> Records { get; set; } = new List<RecordSpec>();

        public List<CprMeterSessionFileRecord> ToRecords() => Records.Select(r =>
        {
            var cycle = r.Rate > 0 ? 60000 / r.Rate : 500;
            return new CprMeterSessionFileRecord
            {
                TimeOffsetMs = r.T,
                DepthMm = r.Depth,
                ReleaseDepthMm = r.Release,
                ReleaseForce = r.ReleaseForce,
                PeakForce = r.PeakForce,
                Rate = r.Rate,
                HandPosition = r.Hand,
                TimeToPeakMs = cycle / 4,
                TimeToStopMs = cycle / 2
            };
        }).ToList();

        public CprMeterSummaryFile ToSummary(MeterSpec meter, int index, List<CprMeterSessionFileRecord> records)
        {
            var first = records.Count > 0 ? records.Min(r => r.TimeOffsetMs) : 0;
            var last = records.Count > 0 ? records.Max(r => r.TimeOffsetMs + r.TimeToStopMs) : 0;
            var stop = Stop ?? Start.AddMilliseconds(last + 1000);
            var lengthMs = Math.Max(1, (stop - Start).TotalMilliseconds);

            // Inactivity: the gaps longer than 2 s between compressions, before the first and after the last.
            var times = new[] { 0 }.Concat(records.Select(r => r.TimeOffsetMs).OrderBy(t => t)).Concat(new[] { (int)lengthMs }).ToList();
            var inactiveMs = times.Zip(times.Skip(1), (a, b) => b - a).Where(gap => gap > 2000).Sum();

            var summary = new CprMeterSummaryFile
            {
                CPRmeterSerialNumber = meter.SerialNumber,
                SoftwareVersionApplication = meter.SoftwareRevision,
                VolumeNumber = 1,
                EpisodeFolderName = EpisodeFolderName ?? $"EP{index + 1:D4}",
                EpisodeId = EpisodeId ?? index + 1,
                SessionStartDateTime = Start,
                SessionStopDateTime = stop,
                StartTime = (short)(first / 1000),
                StopTime = (short)(lengthMs / 1000),
                CompressionInactivityPercent = (byte)Math.Min(100, Math.Round(inactiveMs * 100.0 / lengthMs)),
                NumCompressionTotal = (short)records.Count,
                NumCompressionCorrectRelease = (short)records.Count(r => r.ReleaseDepthMm <= 5),
                NumCompressionAdequateDepth = (short)records.Count(r => r.DepthMm >= 50 && r.DepthMm <= 60),
                NumCompressionAdequateRate = (short)records.Count(r => r.Rate >= 100 && r.Rate <= 120),
                NumCompressionWithRateInfo = (short)records.Count(r => r.Rate > 0)
            };
            summary.SummaryDataFile = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(summary));
            return summary;
        }
    }

    internal class RecordSpec
    {
        public int T { get; set; }
        public double Depth { get; set; }
        public double Release { get; set; }
        public double ReleaseForce { get; set; }
        public double PeakForce { get; set; }
        public int Rate { get; set; }
        public int Hand { get; set; }
    }
}

/*
 * Builds a CSV export of one session together with a file name for it, returned as an already
 * completed task. Every field goes through the local Line function, which converts the value with
 * the invariant culture, quotes it with Escape when needed and joins the fields with commas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CPRMeter.Models;
using CPRMeter.Services.Interfaces;

namespace CPRMeter.Services
{
    /// <summary>
    /// Writes one session as CSV: its summary figures as "name,value" lines, an empty line, then a
    /// header and one row per compression. Numbers use the invariant culture.
    /// </summary>
    public class ParsingService : IParsingService
    {
        public Task<Tuple<string, string>> ToCsvAsync(CprSession session, string sessionName)
        {
            var csv = new StringBuilder();

            // A null value converts to an empty string, which Escape leaves empty; booleans appear
            // as True or False.
            void Line(params object[] values)
            {
                csv.AppendLine(string.Join(",", values.Select(v => Escape(Convert.ToString(v, CultureInfo.InvariantCulture)))));
            }

            Line("Session", sessionName);
            // A fixed 24-hour pattern with the invariant culture, so the date looks the same
            // whatever the device culture is.
            Line("Date", session.SessionEndTimeUI.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
            Line("Session type", session.SessionType);
            Line("Surface type", session.SurfaceType);
            Line("Incident number", session.IncidentNumber);
            Line("Comment", session.Comment);
            Line("Device", session.DeviceName);
            Line("Device serial number", session.CPRmeterSerialNumber);
            Line("Firmware version", session.FirmwareVersionCPRmeter);
            Line("Software version", session.SoftwareVersionApplication);
            Line("Duration (s)", (int)session.DurationTime.TotalSeconds);
            Line("Compressions", session.NoOfCompressions);
            Line("Adequate depth (%)", session.GoodDepth);
            Line("Mean depth (mm)", session.MeanDepth);
            Line("Adequate rate (%)", session.GoodRate);
            Line("Mean rate (/min)", session.MeanRate);
            Line("Adequate release (%)", session.GoodRelease);
            Line("Mean peak force (kg)", session.MeanForce);
            Line("Compression fraction (%)", session.CompressionFraction);
            // Integer division truncates, so 59999 ms is written as 59 s.
            Line("Compression time (s)", session.CompressionTime / 1000);
            Line("Pause time (s)", session.PauseTime / 1000);
            Line("Pauses", session.Pauses?.Count ?? 0);
            // The empty line separates the summary block from the compression table.
            csv.AppendLine();

            Line("Compression", "Start (ms)", "Depth (mm)", "Rate (/min)", "Peak force (kg)", "Release depth (mm)",
                "Release force (kg)", "Incomplete release", "Hand position", "Time to peak (ms)", "Time to stop (ms)");
            var number = 1;
            // Compressions are numbered from 1; a null list writes only the header row.
            foreach (var c in session.Compressions ?? new List<Models.Events.CompressionEventModel>())
            {
                Line(number++, c.StartTime, c.MaxCompressionDepth, c.CompressionRate, c.PeakForce, c.ReleaseDepth,
                    c.ReleaseForce, c.IncompleteRelease, c.HandPosition, c.TimeToPeak, c.TimeToStop);
            }

            // The session name, or the Id when the name is null, has invalid file-name characters
            // and spaces replaced with underscores, e.g. "Night shift 3" becomes
            // "Night_shift_3.csv".
            var fileName = string.Concat((sessionName ?? session.Id).Select(ch => Path.GetInvalidFileNameChars().Contains(ch) || ch == ' ' ? '_' : ch)) + ".csv";
            return Task.FromResult(Tuple.Create(fileName, csv.ToString()));
        }

        private static string Escape(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // A field containing a comma, a quote or a line break is wrapped in quotes with inner
            // quotes doubled, e.g. a"b,c becomes "a""b,c".
            return value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0
                ? "\"" + value.Replace("\"", "\"\"") + "\""
                : value;
        }
    }
}

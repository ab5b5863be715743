using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Xunit;

namespace CPRMeter.Tests
{
    public class TimelineTests
    {
        [Fact]
        public void TimelineDrawsShowsATappedCompressionAndKeepsItsWindowInTheSession()
        {
            // One meter with a 70 s session (longer than the 30 s window), recorded at +02:00: compression i
            // starts at 1000 + 600 i ms with depth 40 + i % 25 and peak force 30 + i % 20.
            var run = new AppRun();
            run.Meters = Path.Combine(run.Home, "meters.json");
            var records = Enumerable.Range(0, 115).Select(i => new { t = 1000 + i * 600, depth = 40 + i % 25, release = 1, releaseForce = 1.0, peakForce = 30 + i % 20, rate = 100 });
            File.WriteAllText(run.Meters, JsonConvert.SerializeObject(new
            {
                meters = new[] { new { name = "CPRmeter 9", id = "C4:00:00:00:00:09", serialNumber = "9", firmware = new { MainBoard = "1.4.31068.184", BluetoothLowEnergy = "1.4.31068.184", Library = "3.2.0.41" }, sessions = new[] { new { start = "2024-05-01T08:00:00+02:00", records } } } }
            }));

            var output = run.Run(AppRun.FirstRun.Concat(new[]
            {
                "wait 2", "tap CPRmeter 9", "wait 3", "tap 4", "tap Training", "tap Firm", "tap Save", "wait 3", "tap Sessions", "tap 3", "wait 1",
                "tap Timeline", "wait 1", "tap 2", "tap 2 400 100", "tap 2 200 100",
                "tap 4", "tap 4", "tap 4", "tap 4", "tap 4", "tap 2", "tap 3", "tap 3", "tap 3", "tap 3", "tap 3", "tap 2"
            }).ToArray());

            // The canvas as a PNG: the compressions are drawn as green (in target) and orange marks.
            using (var bitmap = SKBitmap.Decode(Path.Combine(run.Home, "screen-canvas-2.png")))
            {
                var colors = bitmap.Pixels.GroupBy(p => (uint)p).ToDictionary(g => g.Key, g => g.Count());
                Assert.True(colors.GetValueOrDefault((uint)new SKColor(0x2E, 0x9E, 0x4F)) > 500);
                Assert.True(colors.GetValueOrDefault((uint)new SKColor(0xF0, 0x8A, 0x24)) > 500);
            }

            // The middle of the first window is 15 s: compression 23 (14.8 s).
            var tapped = AppRun.After(output, "tap 2 400 100");
            Assert.Contains("Time 00:15\nDepth 63mm\nRate 100/min\nPeak force 33kg", tapped);
            // The next tap only hides the details.
            Assert.DoesNotContain("Time ", AppRun.After(output, "tap 2 200 100"));

            // Later five times stays at the end (the fifth press repeats the clamped centre), Earlier five times at the start.
            var screens = output.Split("\n> tap 2\n");
            Assert.Contains("00:00 - 00:30 / 01:10", screens[1]);
            Assert.Contains("00:40 - 01:10 / 01:10", screens[2]);
            Assert.Contains("00:00 - 00:30 / 01:10", screens[3]);
        }
    }
}

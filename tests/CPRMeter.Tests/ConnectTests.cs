/*
 * Drives the app as a separate process through AppRun: each test sends scripted screen commands
 * and checks the text printed after a given command, using After, plus the stored
 * preferences.json. Run puts the first-run answers and a 2.5 s wait ahead of the test's commands,
 * and Connected adds a tap on meter 1001 and a 0.9 s wait to that. The meter behaviour the tests
 * rely on (drops, failed reconnects, session years) comes from Data/meters.json as described
 * below.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;
using static CPRMeter.Tests.AppRun;

namespace CPRMeter.Tests
{
    // Data/meters.json: 1001 keeps EP0001 (a pause before its first compression), EP0002 (2000), EP0003, EP0004
    // (2008, AppConstants.BrokenSessionYear); 2002 drops after 2 s and fails one reconnect, 3003 fails four.
    // Waits differ so After finds each screen.
    public class ConnectTests
    {
        /// <summary>
        /// The printed form of the orange mark, which the tests expect as the element right after a
        /// session entry shown by its episode id instead of a start time.
        /// </summary>
        private const string Orange = "[image CPRMeter.Assets.Images.exclamation_orange_mark.png]";
        /// <summary>
        /// Bin is the test output folder, such as CPRMeter.Tests/bin/Debug/&lt;framework&gt;/.
        /// Going three levels up gives CPRMeter.Tests/Data/meters.json.
        /// </summary>
        private static readonly string Meters = Path.GetFullPath(Path.Combine(Bin, "../../../Data/meters.json"));

        private static string Run(AppRun run, params string[] commands) =>
            run.Run(FirstRun.Append("wait 2.5").Concat(commands).ToArray());

        private static string Connected(params string[] commands) =>
            Run(new AppRun { Meters = Meters }, new[] { "tap CPRmeter 1001", "wait 0.9" }.Concat(commands).ToArray());

        /// <summary>
        /// Reads preferences.json afresh on each call. A missing key makes GetProperty throw, which
        /// fails the test.
        /// </summary>
        private static JsonElement Preference(AppRun run, string name) => JsonDocument.Parse(run.Preferences).RootElement.GetProperty(name);

        [Fact]
        public void ConsentIsAskedOnceAndStored()
        {
            // The second run shares the first run's HOME and sends only "screen". Its output
            // starting with MainPage shows that neither the consent nor the permissions popup came
            // back.
            var run = new AppRun();
            var first = run.Run("tap Yes", "tap Next");
            Assert.Contains("=== PermissionsPopup ===", After(first, "tap Yes"));
            Assert.Contains("=== MainPage ===", After(first, "tap Next"));
            Assert.True(Preference(run, "IsAnalyticsEnable").GetBoolean());
            Assert.True(Preference(run, "IsPermissionPopupShowed").GetBoolean());
            Assert.StartsWith("=== MainPage ===", run.Run("screen"));
        }

        [Fact]
        public void FindAndConnectShowTheStatesAndStoreTheMeter()
        {
            var run = new AppRun { Meters = Meters };
            // Connects, switches Bluetooth off and back while connected, then waits for the search
            // list to return.
            var output = Run(run, "tap CPRmeter 1001", "wait 0.9", "bluetooth off", "tap Back", "bluetooth on", "wait 2");
            Assert.Contains("(tap) CPRmeter 2002", After(output, "wait 2.5"));
            var connected = After(output, "wait 0.9");
            Assert.Contains("Battery 77%", connected);
            Assert.Contains("(tap) 02 May 2024 09:00 | 00:10", connected);
            Assert.Contains("(tap) EP0002 | 00:01\n[13] (tap) " + Orange, connected);
            Assert.Contains("=== ReconnectPopup ===", After(output, "bluetooth off"));
            Assert.Contains("Turn on Bluetooth and location", After(output, "tap Back"));
            Assert.Contains("(tap) CPRmeter 1001", After(output, "wait 2"));
            // The stored meter details are those of meter 1001 in the meters file.
            Assert.Equal("CPRmeter 1001", Preference(run, "DeviceName").GetString());
            Assert.Equal("2301001001", Preference(run, "CPRmeterSerialNumber").GetString());
            Assert.Equal("1.4.31068.184", Preference(run, "FirmwareVersion").GetString());
            Assert.Equal("2.2.0", Preference(run, "SoftwareRevision").GetString());
            Assert.Equal(77, Preference(run, "BatteryLevelPercent").GetDouble());

            // Nothing creates none.json in the fresh Home, so the search finds no meter.
            var none = Run(new AppRun { Meters = Path.Combine(run.Home, "none.json") });
            Assert.Contains("No CPRmeter found", After(none, "wait 2.5"));
        }

        [Fact]
        public void DownloadedSessionIsComputedStoredAndListed()
        {
            // Commands name an element by its printed number or by text it shows, and "type N
            // text" fills element N.
            var output = Connected("tap May 2024 09:00", "tap 8", "tap Clinical", "tap Soft", "type 5 INC-77", "type 6 Good work",
                "tap Save", "wait 2", "tap Sessions", "tap May 2024 09:00", "wait 0.5");
            Assert.Contains("=== SessionEditPopup ===", After(output, "tap Soft"));
            Assert.Contains("09:00 | 00:10\n[6] (tap) [image CPRMeter.Assets.Images.delete_blue.png]\n[7] (tap) EP0004", After(output, "wait 2"));
            Assert.Contains("Clinical session | Soft surface | 00:10 | 02 May 2024 09:00", After(output, "tap Sessions"));
            // 6 compressions in 10 s; pauses 0-3000 ms (before the first) and 4730-8000 ms.
            var details = After(output, "wait 0.5");
            // These figures trace from 6 compressions in 10 s. Pauses are 3000 + 3270 = 6270 ms,
            // printed as 00:06, and the longest, 3270 ms, is printed as 3 s. The fraction is
            // (10000 − 6270) / 10000 = 37 %. Good depth is 5/6 = 83, good rate 3/6 = 50 and good
            // release 4/6 = 67.
            foreach (var figure in new[] { "Good work", "INC-77", "Soft surface", "Compressions | 6", "Good depth (%) | 83",
                "Mean depth (mm) | 53", "Good rate (%) | 50", "Mean rate (/min) | 113", "Good release (%) | 67",
                "Mean force (kg) | 38.3", "Compression fraction | 37 %", "Pause time | 00:06", "Longest pause | 3 s" })
                Assert.Contains(figure, details);
        }

        [Fact]
        public void BrokenDateYearIsBrokenOnTheMeterAndInTheStore()
        {
            // After saving, EP0004 keeps its episode id and orange mark on both the meter page and
            // the Sessions tab.
            var output = Connected("tap EP0004", "tap Training", "tap Firm", "tap Save", "wait 2", "tap Sessions");
            Assert.Contains("(tap) EP0004 | 00:01\n[9] (tap) " + Orange, After(output, "wait 0.9"));
            Assert.Contains("Firm surface | 00:01 | EP0004\n[4] (tap) " + Orange, After(output, "tap Sessions"));
        }

        [Fact]
        public void RemoveSessionAsksAndDeletesItFromTheMeter()
        {
            // Cancel and then Delete on the same element. After disconnecting and reconnecting,
            // the session is still gone, so the deletion reached the meter and not only the list.
            var output = Connected("tap 3", "tap Cancel", "wait 1", "tap 3", "tap Delete", "wait 1.5",
                "tap Disconnect", "tap Yes", "wait 2", "tap CPRmeter 1001", "wait 1.2");
            Assert.Contains("(tap) 03 May 2024 14:20", After(output, "tap Cancel"));
            Assert.Contains("Session 03 May 2024 14:20 will be deleted", After(output, "tap 3"));
            Assert.DoesNotContain("03 May 2024", After(output, "wait 1.5"));
            Assert.Contains("(tap) 02 May 2024 09:00", After(output, "wait 1.2"));
            Assert.DoesNotContain("03 May 2024", After(output, "wait 1.2"));
        }

        [Fact]
        public void DisconnectAsksAndReturnsToSearching()
        {
            // Cancel must keep the connected page. Yes must drop the battery line and return to
            // searching.
            var output = Connected("tap Disconnect", "tap Cancel", "wait 1", "tap Disconnect", "tap Yes", "wait 2");
            Assert.Contains("Battery 77%", After(output, "tap Cancel"));
            Assert.Contains("Do you want to disconnect CPRmeter 1001?", After(output, "tap Disconnect"));
            Assert.Contains("Searching for CPRmeters", After(output, "wait 2"));
            Assert.DoesNotContain("Battery", After(output, "wait 2"));
        }

        [Fact]
        public void LostConnectionOffersThreeReconnectsThenTheConnectPage()
        {
            // Meter 2002's first reconnect fails, giving Attempt 2/3, and the second succeeds.
            // Meter 3003 fails three reconnects, which leads back to searching, and then fails the
            // next tap, giving "cannot connect". That makes four failures, so the Reconnect after
            // Settings connects.
            var output = Run(new AppRun { Meters = Meters }, "tap CPRmeter 2002", "wait 3.0", "tap Reconnect", "wait 1.1",
                "tap Reconnect", "wait 1.2", "tap Disconnect", "tap Yes", "wait 2",
                "tap CPRmeter 3003", "wait 3.1", "tap Reconnect", "wait 1.3", "tap Reconnect", "wait 1.4", "tap Reconnect", "wait 2.1",
                "tap CPRmeter 3003", "wait 1.5", "tap Settings", "tap Reconnect", "wait 4");
            Assert.Contains("The connection to CPRmeter 2002 was lost.\nAttempt 1/3", After(output, "wait 3.0"));
            Assert.Contains("Attempt 2/3", After(output, "wait 1.1"));
            // StartsWith checks that the screen right after the successful reconnect is MainPage
            // with 2002 connected and no popup over it.
            Assert.StartsWith("> wait 1.2\n=== MainPage ===\nCPRmeter\n[image CPRMeter.Assets.Images.bluetooth_black_icon.png]\nCPRmeter 2002",
                After(output, "wait 1.2"));
            Assert.Contains("Attempt 3/3", After(output, "wait 1.4"));
            Assert.Contains("Searching for CPRmeters", After(output, "wait 2.1"));
            Assert.Contains("CPRmeter 3003 cannot connect", After(output, "wait 1.5"));
            Assert.Contains("Opened Bluetooth settings", After(output, "tap Settings"));
            Assert.Contains("CPRmeter 3003\nBattery 100%", After(output, "wait 4"));
        }
    }
}

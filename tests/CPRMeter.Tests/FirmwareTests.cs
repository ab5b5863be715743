/*
 * Drives the app through AppRun with scripted screen commands against the meters of
 * firmware-meters.json. It checks the printed screens and the stored preferences around a firmware
 * update. Each test runs one command list and then asserts on slices of its output taken with
 * AppRun.After, so the order of the commands and the length of each wait decide what a slice
 * holds.
 */
using System;
using System.IO;
using Xunit;

namespace CPRMeter.Tests
{
    public class FirmwareTests
    {
        // Six meters with application firmware 1.3: 0013 and 0014 take the update, every install on 0666 fails,
        // 0020 has a low battery; Meter15 and Meter21 (low battery) have names without a space.
        private static readonly string Meters = Path.GetFullPath(Path.Combine(AppRun.Bin, "../../../Data/firmware-meters.json"));

        /// <summary>
        /// Failed is printed after a try that can still be repeated; FinallyFailed is printed after
        /// the third failed try.
        /// </summary>
        private const string Failed = "The update did not finish.";
        private const string FinallyFailed = "The update failed three times.";

        [Fact]
        public void UpdatesAnOldMeterWhichReconnectsWithTheNewVersionOrReportsTheLostConnection()
        {
            var run = new AppRun { Meters = Meters };
            // Each slice below is taken at the command's last run and ends at the next command. So
            // 'tap Next' is the popup's step, not the start screen's, 'wait 2.5' is 0014's popup,
            // and 'wait 2' is the reconnect at the end.
            var output = run.Run("tap No", "tap Next", "wait 2", "tap CPRmeter 0013", "wait 2.5",
                "tap Next", "tap Back", "wait 0.5", "tap Update", "wait 4",
                "tap Disconnect", "tap Yes", "wait 2", "tap CPRmeter 0014", "wait 2.5", "tap Update", "bluetooth off", "wait 1",
                "bluetooth on", "tap Reconnect", "wait 2");

            var intro = AppRun.After(output, "wait 2.5");
            Assert.Contains("=== FirmwareUpdatePopup ===", intro);
            Assert.Contains("(button) Update", intro);
            Assert.DoesNotContain("Step 1", intro);
            var step1 = AppRun.After(output, "tap Next");
            Assert.Contains("Step 1", step1);
            Assert.DoesNotContain("(button) Update", step1);
            Assert.DoesNotContain("Step 2", step1);
            Assert.Contains("(button) Update", AppRun.After(output, "tap Back"));

            // 'wait 4' spans the install and restart of 0013, after which the main page shows it
            // connected again.
            var main = AppRun.After(output, "wait 4");
            Assert.Contains("=== MainPage ===", main);
            Assert.Contains("CPRmeter 0013", main);
            Assert.Contains("(button) Disconnect", main);

            // Bluetooth goes off while 0014 restarts: the app can't connect again and says the connection was lost.
            Assert.Contains("The connection to CPRmeter 0014 was lost.", AppRun.After(output, "bluetooth off"));
            var reconnected = AppRun.After(output, "wait 2");
            Assert.Contains("CPRmeter 0014", reconnected);
            Assert.Contains("(button) Disconnect", reconnected);
            // Written when the app connects again after the update.
            Assert.Contains("\"FirmwareVersion\": \"1.4.31068.184\"", run.Preferences);
        }

        [Fact]
        public void FailedInstallsAreRetriedTwiceAndALowBatteryOffersNoUpdate()
        {
            var run = new AppRun { Meters = Meters };
            var output = run.Run("tap No", "tap Next", "wait 2", "tap CPRmeter 0666", "wait 2.5", "tap Update", "wait 3",
                "tap Try again", "wait 3", "tap Try again", "wait 3", "tap Cancel", "tap Disconnect", "tap Yes", "wait 2",
                "tap CPRmeter 0020", "wait 2.5", "tap OK");

            // The output up to Cancel, split at each 'Try again', gives three parts for two
            // retries: the first try, the second, and the third, which alone ends in the final
            // text.
            var tries = output.Substring(0, output.IndexOf("> tap Cancel", StringComparison.Ordinal)).Split("> tap Try again");
            Assert.Equal(3, tries.Length);
            Assert.Contains(Failed, tries[0]);
            Assert.Contains(Failed, tries[1]);
            Assert.DoesNotContain(FinallyFailed, tries[1]);
            Assert.Contains(FinallyFailed, tries[2]);
            // No Try again button follows the final failure text, so a third failure can't be
            // retried.
            Assert.DoesNotContain("(button) Try again", tries[2].Substring(tries[2].IndexOf(FinallyFailed, StringComparison.Ordinal)));
            Assert.Contains("=== MainPage ===", AppRun.After(output, "tap Cancel"));

            // This runs from the tap on 0020 to the end of the output, so the check also covers
            // the screens after OK.
            var battery = output.Substring(output.IndexOf("> tap CPRmeter 0020", StringComparison.Ordinal));
            Assert.Contains("too low to update", battery);
            Assert.DoesNotContain("=== FirmwareUpdatePopup ===", battery);
            var main = AppRun.After(output, "tap OK");
            Assert.Contains("CPRmeter 0020", main);
            Assert.Contains("(button) Disconnect", main);
            // 0020 connected without an update, so its 1.3 version is what the preferences hold.
            Assert.Contains("\"FirmwareVersion\": \"1.3.30868.178\"", run.Preferences);

            // A name without a space goes into the texts whole.
            output = run.Run("wait 2", "tap Meter15", "wait 2.5", "tap Cancel", "tap Disconnect", "tap Yes", "wait 2", "tap Meter21", "wait 2.4");
            // The second Run on the same AppRun starts without the start popups, which the first
            // run has answered.
            Assert.Contains("=== FirmwareUpdatePopup ===", AppRun.After(output, "wait 2.5"));
            Assert.Contains("Do you want to disconnect CPRmeter Meter15?", AppRun.After(output, "tap Disconnect"));
            Assert.Contains("The battery of CPRmeter Meter21 is too low", AppRun.After(output, "wait 2.4"));
        }
    }
}

/*
 * Drives the app with the sample meters file: it saves sessions with a type, shares them through
 * the data-protection popup, the help tab and the export popup, and reads back the zip whose path
 * the app printed. Connect, TrainingEp8 and ClinicalEp7 are command lists joined in that order.
 * Exported opens the zip and checks each entry's encryption. AssertRows checks the CSV compression
 * rows against the records of the same episode in the sample meters file.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace CPRMeter.Tests
{
    public class ExportTests
    {
        // Connects to the sample meter; its sessions: [4] downloads 14 Mar (EP0008), [7] 12 Mar (EP0007).
        static readonly string[] Connect = AppRun.FirstRun.Concat(new[] { "wait 2", "tap CPRmeter 1234", "wait 3" }).ToArray();
        /// <summary>
        /// Saves the session at element 4 (EP0008) as Training on a firm surface.
        /// </summary>
        static readonly string[] TrainingEp8 = { "tap 4", "tap Training", "tap Firm", "tap Save", "wait 3" };

        /// <summary>
        /// The EP0007 session's element number depends on what ran before: the tests pass 6 after
        /// TrainingEp8 has saved a session, and 7 when it runs first.
        /// </summary>
        static string[] ClinicalEp7(int icon) => new[] { "tap " + icon, "tap Clinical", "tap Firm", "type 5 INC-7", "tap Save", "wait 3" };

        // The export the app handed to Share: its zip entries' text (opened with the password, if any).
        static string[] Exported(string output, string password, bool encrypted)
        {
            // Takes the path printed after the share line. With no match, Groups[1].Value is empty
            // and opening the zip throws, which fails the test.
            var path = Regex.Match(output, @">> Shared CPRMeter_Export_\w+\.zip: (.+\.zip)").Groups[1].Value;
            using var zip = new ZipFile(path) { Password = password };
            return zip.Cast<ZipEntry>().Select(e =>
            {
                // Each entry must be encrypted exactly when the test expects it.
                Assert.Equal(encrypted, e.IsCrypted);
                using var reader = new StreamReader(zip.GetInputStream(e), Encoding.UTF8);
                return reader.ReadToEnd();
            }).ToArray();
        }

        // The compression rows of the CSV are the meter's records of that episode, in order.
        static void AssertRows(string csv, int episode)
        {
            // Skips lines up to the header starting "Compression," and the header itself, and
            // drops blank lines such as the one after the final newline. Columns 1 to 4 are
            // compared, and column 0 is never checked.
            var rows = csv.Split('\n').SkipWhile(l => !l.StartsWith("Compression,")).Skip(1)
                .Where(l => l.Trim().Length > 0).Select(l => l.Split(',')).ToList();
            using var meters = JsonDocument.Parse(File.ReadAllText(AppRun.SampleMeters));
            // Uses the first meter's sessions. Single throws if no session, or more than one, has
            // that episode id.
            var records = meters.RootElement.GetProperty("meters")[0].GetProperty("sessions").EnumerateArray()
                .Single(s => s.GetProperty("episodeId").GetInt32() == episode).GetProperty("records").EnumerateArray().ToList();
            Assert.Equal(records.Count, rows.Count);
            for (var i = 0; i < rows.Count; i++)
            {
                var r = records[i];
                // Parses with the invariant culture so that a value like "1.5" reads the same
                // under any locale.
                Assert.Equal(new[] { r.GetProperty("t").GetDouble(), r.GetProperty("depth").GetDouble(), r.GetProperty("rate").GetDouble(), r.GetProperty("peakForce").GetDouble() },
                    new[] { 1, 2, 3, 4 }.Select(c => double.Parse(rows[i][c], System.Globalization.CultureInfo.InvariantCulture)));
            }
        }

        [Fact]
        public void ShareFromSessionsTabGoesThroughHelpAndExportsTheChosenSessions()
        {
            // Selects one session on the Sessions tab and shares it. From the protection popup it
            // goes to Help, where element 3 switches protection off, then returns through Continue
            // export to the export popup.
            var output = new AppRun().Run(Connect.Concat(TrainingEp8).Concat(ClinicalEp7(6)).Concat(new[]
            {
                "tap Sessions", "tap Select", "tap 2", "tap Share", "tap Continue", "wait 1", "tap Help", "tap 3", "tap Continue export", "wait 1", "tap Export", "wait 1"
            }).ToArray());

            // The trailing newline matters because After looks for the last "> tap Continue",
            // which would otherwise match "> tap Continue export".
            var popup = AppRun.After(output, "tap Continue\n");
            Assert.Contains("Data protection is on", popup);
            Assert.Contains("(button) Help", popup);
            Assert.Contains("(button) Cancel", popup);
            Assert.DoesNotContain("(button) Export", popup);
            var help = AppRun.After(output, "tap Help");
            Assert.Contains("(tab*) Help", help);
            Assert.Contains("[1] (button) Continue export", help);
            Assert.Contains("[3] (switch off)", AppRun.After(output, "tap 3"));
            Assert.Contains("Password (optional)", AppRun.After(output, "tap Continue export"));

            // With protection off and no password, the zip holds exactly one unencrypted entry.
            var csv = Assert.Single(Exported(output, null, false));
            Assert.Contains("Session type,Training", csv);
            AssertRows(csv, 8);
        }

        [Fact]
        public void ShareFromDetailsCancelsThenExportsAnIncidentOnlyWithAPassword()
        {
            // Shares from the details page twice: the first share is cancelled, and the second
            // goes through help and exports with a password typed into element 1.
            var output = new AppRun().Run(Connect.Concat(ClinicalEp7(7)).Concat(new[]
            {
                "tap Sessions", "tap 3", "wait 1", "tap 4", "tap Continue", "wait 1", "tap Cancel",
                "tap 4", "tap Continue", "wait 1", "tap Help", "tap 3", "tap Continue export", "wait 2", "type 1 s3cret", "tap Export", "wait 1"
            }).ToArray());

            // Cancel only closes the popup: details stay, nothing is exported, the help tab is not opened.
            var cancelled = AppRun.After(output, "tap Cancel");
            Assert.Contains("=== SessionDetailsPage ===", cancelled);
            Assert.Contains("(tab*) Help", AppRun.After(output, "tap Help"));
            // Back from help, details open again with the popup: an incident needs a password before Export.
            var incident = AppRun.After(output, "tap Continue export");
            Assert.Contains("carry an incident number", incident);
            Assert.Contains("(button) Export (disabled)", incident);
            // Once the password is typed, the screen ends with the Export button no longer
            // disabled.
            Assert.EndsWith("[5] (button) Export", AppRun.After(output, "type 1 s3cret").TrimEnd());
            Assert.Contains("=== SessionDetailsPage ===", AppRun.After(output, "tap Export"));
            // The reopened details show the same good rate as the ones opened from the list.
            var goodRate = Regex.Match(cancelled, @"Good rate \(%\) \| \d+ \|");
            Assert.True(goodRate.Success);
            Assert.Contains(goodRate.Value, AppRun.After(output, "tap Export"));

            // Exactly one share in the whole run shows that the cancelled attempt exported
            // nothing.
            Assert.Single(Regex.Matches(output, ">> Shared "));
            var csv = Assert.Single(Exported(output, "s3cret", true));
            Assert.Contains("Incident number,INC-7", csv);
            AssertRows(csv, 7);
        }

        [Fact]
        public void HelpTabOpensTheHelpSiteAndKeepsItsSettings()
        {
            // FirstRun answers No to consent, so the stored IsAnalyticsEnable value of true comes
            // from the taps on the help tab's switches.
            var run = new AppRun();
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap Help", "tap Open help center", "tap 2", "tap 3" }).ToArray());

            Assert.DoesNotContain("Continue export", AppRun.After(output, "tap Help"));
            Assert.Contains(">> Opened https://www.cprmeter-help.example/help", AppRun.After(output, "tap Open help center"));
            Assert.Contains("\"IsDataProtectionEnabled\": false", run.Preferences);
            Assert.Contains("\"IsAnalyticsEnable\": true", run.Preferences);
        }
    }
}

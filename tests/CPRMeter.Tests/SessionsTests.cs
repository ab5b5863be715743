/*
 * Tests the stored sessions through AppRun scripts, using sessions from four sources. These are a
 * SQLite database seeded by LegacyDb before the first launch, a JSON file, the debug import and a
 * download from the sample meter. Rows are counted with Items and detail lines are matched word
 * for word, so the list and details texts must stay exact. Several tests call Run a second time on
 * the same AppRun to show that migration, the seen mark, edits and deletes last across a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace CPRMeter.Tests
{
    // The stored sessions: legacy database, list, selection and delete, JSON, debug import, details, edit.
    public class SessionsTests
    {
        // Connect to the sample meter and download its 12 Mar session as clinical, firm, INC-7, "first try".
        static readonly string[] Download = AppRun.FirstRun.Concat(new[] { "wait 3", "tap CPRmeter 1234", "wait 3", "tap 7",
            "tap Clinical", "tap Firm", "type 5 INC-7", "type 6 first try", "tap Save", "wait 3", "tap Sessions" }).ToArray();

        /// <summary>
        /// The regex needs the space, so selected rows printed as '(item*)' are not counted.
        /// </summary>
        static int Items(string screen) => Regex.Matches(screen, @"\(item\) ").Count;

        /// <summary>
        /// sqlite-net takes table names from the Table attributes and column names from the
        /// property names, so these classes build the tables the app migrates; renaming a property
        /// renames its column.
        /// </summary>
        [Table("Episode")]
        class Episode
        {
            [PrimaryKey, AutoIncrement] public int Id { get; set; } public string Name { get; set; }
            public DateTime Date { get; set; } public string SessionType { get; set; }
            public string SurfaceType { get; set; } public string DeviceName { get; set; }
            public int DurationInMins { get; set; } public int DurationInSeconds { get; set; }
            public long DeviceSerialNumber { get; set; }
        }

        [Table("Summary")]
        class Summary
        {
            [PrimaryKey, AutoIncrement] public int Id { get; set; } public int EpisodeId { get; set; }
            public int CompInactivityPercent { get; set; } public int CompCount { get; set; }
            public int CompCorrectReleaseCount { get; set; } public int CompAdequateDepthCount { get; set; }
            public int CompAdequateRateCount { get; set; } public int CompWithRateInfo { get; set; }
            public int CompMeanRateInfo { get; set; }
        }

        [Table("CPEvents")]
        class CPEvents
        {
            [PrimaryKey, AutoIncrement] public int Id { get; set; } public int EpisodeId { get; set; }
            public int TimeStamp { get; set; } public int CompressionDepth { get; set; }
            public int peakForce { get; set; }
        }

        [Table("ROSC")]
        class ROSC
        {
            [PrimaryKey, AutoIncrement] public int Id { get; set; } public int StartTimeStamp { get; set; }
            public int EndTimeStamp { get; set; } public bool IsMarkedROSC { get; set; }
            public int EpisodeId { get; set; }
        }

        // A CPRMeterDb.db3 of the app's SQLite version in HOME: one episode per date (meter serial 1901000000 plus its day), each 1:30 long with a
        // summary of 120 compressions and five events with a 4 s gap (marked ROSC in the second episode).
        static void LegacyDb(string home, params DateTime[] dates)
        {
            // The using closes the connection when the method returns, before the app opens the
            // file.
            using var db = new SQLiteConnection(Path.Combine(home, "CPRMeterDb.db3"));
            db.CreateTable<Episode>();
            db.CreateTable<Summary>();
            db.CreateTable<CPEvents>();
            db.CreateTable<ROSC>();
            foreach (var date in dates)
            {
                // The serial adds the day of the month, so day 3 gives 1901000003; the name puts
                // month then day after EP.
                var episode = new Episode { Name = "EP" + date.ToString("MMdd") + ".bin", Date = date, SessionType = "Clinical",
                    SurfaceType = "Firm", DeviceName = "CPRmeter 4321", DurationInMins = 1, DurationInSeconds = 30, DeviceSerialNumber = 1901000000 + date.Day };
                // Insert sets the autoincrement Id on the object, and the rows below use it as
                // EpisodeId.
                db.Insert(episode);
                db.Insert(new Summary { EpisodeId = episode.Id, CompInactivityPercent = 12, CompCount = 120, CompCorrectReleaseCount = 108,
                    CompAdequateDepthCount = 90, CompAdequateRateCount = 60, CompWithRateInfo = 100, CompMeanRateInfo = 112 });
                // Events fall at 1000, 1600, 2200, 6200 and 6800 ms, so the only gap is 4 s.
                // Depths are 50, 55, 53, 56 and 54, a mean of 53.6, shown as 54.
                foreach (var t in new[] { 0, 600, 1200, 5200, 5800 })
                    db.Insert(new CPEvents { EpisodeId = episode.Id, TimeStamp = 1000 + t, CompressionDepth = 50 + t % 7, peakForce = 40 });
                // The ROSC span 2200 to 6200 covers exactly that gap, in the second inserted
                // episode only.
                if (episode.Id == 2)
                    db.Insert(new ROSC { EpisodeId = 2, StartTimeStamp = 2200, EndTimeStamp = 6200, IsMarkedROSC = true });
            }
        }

        [Fact]
        public void LegacyDatabaseBecomesStoredSessionsOnce()
        {
            var run = new AppRun();
            LegacyDb(run.Home, new DateTime(2023, 6, 1, 14, 5, 0), new DateTime(2023, 6, 3, 9, 0, 0));
            // Control 3 opens episode 2 (serial 1901000003, whose pause is marked ROSC) and
            // control 6 opens episode 1.
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "tap 3", "back", "tap 6" }).ToArray());

            var list = AppRun.After(output, "tap Sessions");
            Assert.Equal(2, Items(list));
            Assert.Contains("(item) 1901000003 | Clinical session | Firm surface | 01:30 | 03 Jun 2023 09:00", list);
            // Counts from the summary; times from the events: a 4 s pause, unless marked as ROSC.
            Assert.Contains("Compressions | 120 | Good depth (%) | 75 | Mean depth (mm) | 54 | Good rate (%) | 60 | Mean rate (/min) | 112 | Good release (%) | 90 "
                + "| Mean force (kg) | 40 | Compression fraction | 88 % | Compression time | 01:26 | Pause time | 00:04 | Session time | 01:30 | Longest pause | 4 s", AppRun.After(output, "tap 6"));
            // Episode 1's figures come from its summary: good depth 90 of 120 is 75, good release
            // 108 of 120 is 90, good rate 60 of the 100 with rate info is 60, and the fraction is
            // 100 minus 12 inactivity, 88. Its compression time is 1:30 minus the 4 s pause.
            Assert.Contains("Pause time | 00:00 | Session time | 01:30 | Longest pause | 0 s", AppRun.After(output, "tap 3"));

            // A second launch migrates nothing again.
            Assert.Equal(2, Items(AppRun.After(run.Run("tap Sessions"), "tap Sessions")));
        }

        [Fact]
        public void SessionsListShowsBrokenDateAndRemembersItsInfoWasSeen()
        {
            var run = new AppRun();
            // The meter's clock was lost for the second episode (the year AppConstants.BrokenSessionYear).
            LegacyDb(run.Home, new DateTime(2023, 6, 1, 14, 5, 0), new DateTime(2008, 1, 2), new DateTime(2023, 6, 3, 9, 0, 0));
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "tap 10", "tap OK" }).ToArray());
            // Tapping control 10 opens the broken row's info, and OK closes it; afterwards its
            // mark turns from orange to gray.
            var seen = "[10] (tap) [image CPRMeter.Assets.Images.exclamation_gray_mark.png]";

            var list = AppRun.After(output, "tap Sessions");
            // The broken row shows its episode name where the date would stand.
            Assert.Contains("[8] (item) 1901000002 | Clinical session | Firm surface | 01:30 | EP0102", list);
            Assert.Contains("[10] (tap) [image CPRMeter.Assets.Images.exclamation_orange_mark.png]", list);
            // The bounds are the dates of the neighbouring episodes, the first and third.
            Assert.Contains("It was recorded after 01 Jun 2023 14:05 and before 03 Jun 2023 09:00.", AppRun.After(output, "tap 10"));
            Assert.Contains(seen, AppRun.After(output, "tap OK"));

            // After a restart the mark is still gray, so the seen state is stored.
            Assert.Contains(seen, AppRun.After(run.Run("tap Sessions"), "tap Sessions"));
        }

        [Fact]
        public void SelectedSessionsAreDeletedAfterConfirmationOnly()
        {
            var run = new AppRun();
            LegacyDb(run.Home, new DateTime(2023, 6, 1), new DateTime(2023, 6, 2), new DateTime(2023, 6, 3));
            // Delete is tapped once before anything is picked, then controls 4 and 10 pick two
            // rows. The next Delete asks, Cancel keeps all three, and the last two Deletes ask and
            // confirm.
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "tap Select", "tap Delete", "tap 4", "tap 10",
                "tap Delete", "tap Cancel", "tap Delete", "tap Delete" }).ToArray());

            Assert.Contains("> tap Delete\nControl 11 is disabled.", output);
            Assert.Equal(3, Items(AppRun.After(output, "tap Cancel")));
            // The last Delete is the confirming one; only the middle episode is left.
            var left = AppRun.After(output, "tap Delete");
            Assert.Equal(1, Items(left));
            Assert.Contains("(item) 1901000002 |", left);

            var restarted = AppRun.After(run.Run("tap Sessions"), "tap Sessions");
            Assert.Equal(1, Items(restarted));
            Assert.Contains("(item) 1901000002 |", restarted);
        }

        [Fact]
        public void SessionsFromJsonAreShownAndEmptyOrCancelledPicksAreHarmless()
        {
            var run = new AppRun();
            var json = Path.Combine(run.Home, "sessions.json");
            // The third has a broken date and no episode folder name.
            File.WriteAllText(json, "[{\"SessionEndTime\":\"2024-05-01T09:30:00+00:00\",\"DurationTime\":\"00:01:05\",\"DeviceNumber\":\"77\",\"SessionType\":1},"
                + "{\"SessionEndTime\":\"2024-05-02T11:00:00+00:00\",\"DurationTime\":\"00:00:40\",\"DeviceNumber\":\"77\",\"SurfaceType\":1},"
                + "{\"DurationTime\":\"00:00:30\",\"DeviceNumber\":\"78\",\"HasBrokenDate\":true}]");
            File.WriteAllText(Path.Combine(run.Home, "empty.json"), "[]");
            // A bare 'pick' is a cancelled pick and leaves the three sessions shown; picking
            // empty.json leaves none.
            var output = run.Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "tap Open from file", "pick " + json,
                "tap Open from file", "pick", "tap Open from file", "pick " + Path.Combine(run.Home, "empty.json") }).ToArray());

            Assert.Contains("No sessions yet", AppRun.After(output, "tap Sessions"));
            var shown = AppRun.After(output, "pick " + json);
            // A missing SessionType reads as Clinical and 1 as Training; a missing SurfaceType
            // reads as Firm and 1 as Soft. 00:01:05 is shown as 01:05.
            Assert.Contains("(item) 77 | Training session | Firm surface | 01:05 | 01 May 2024 09:30", shown);
            Assert.Contains("(item) 77 | Clinical session | Soft surface | 00:40 | 02 May 2024 11:00", shown);
            // The broken-date row ends right after its duration.
            Assert.Contains("(item) 78 | Clinical session | Firm surface | 00:30\n", shown);
            // The newline makes this the bare 'pick', not the one with a path.
            Assert.Equal(3, Items(AppRun.After(output, "pick\n")));
            Assert.Contains("No sessions yet", AppRun.After(output, "pick " + Path.Combine(run.Home, "empty.json")));
        }

        [Fact]
        public void DebugImportOpensItsSessionInDetailsWithoutStoringIt()
        {
            var output = new AppRun().Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "tap Import test session", "tap 1" }).ToArray());

            // The import opens the details directly; after control 1 the list still reads No
            // sessions yet, so nothing was stored.
            var details = AppRun.After(output, "tap Import test session");
            Assert.Contains("=== SessionDetailsPage ===", details);
            Assert.Contains("Session shipped with the app for trying the pages | Incident:   | 00:16 | Training session | Firm surface | CPRmeter 2 | Compressions | 30", details);
            Assert.Contains("No sessions yet", AppRun.After(output, "tap 1"));
        }

        [Fact]
        public void DownloadSessionsSwitchesToTheHomeTab()
        {
            // After the 2 s wait the scan has found the sample meter, which the switched-to tab
            // lists.
            var home = AppRun.After(new AppRun().Run(AppRun.FirstRun.Concat(new[] { "tap Sessions", "wait 2", "tap Download sessions" }).ToArray()), "tap Download sessions");
            Assert.Contains("(tab*) CPRmeter", home);
            Assert.Contains("[1] (tap) CPRmeter 1234", home);
        }

        [Fact]
        public void DetailsShowTheFiguresOfTheDownloadedSession()
        {
            var output = new AppRun().Run(Download.Append("tap 3").ToArray());

            // In the details, 12 of 30 gives 40 % good depth, 21 of 30 gives 70 % good rate and 26
            // of 30 gives 87 % good release. 23.037 s minus 4.778 s is 18.259 s of compressions,
            // shown as 00:18, and 18.259 of 23.037 gives a 79 % fraction.
            Assert.Contains("(item) 2201001234 | Clinical session | Firm surface | 00:23 | 12 Mar 2024 10:15", AppRun.After(output, "tap Sessions"));
            // Sample meter's EP0007: 30 compressions in 23.037 s, a 4.778 s pause; 12 at 50-60 mm, 21 at 100-120 /min, 26 released.
            Assert.Contains("Session info | 12 Mar 2024 10:15 | Comment | first try | Incident:  INC-7 | 00:23 | Clinical session | Firm surface | CPRmeter 1234 "
                + "| Compressions | 30 | Good depth (%) | 40 | Mean depth (mm) | 51 | Good rate (%) | 70 | Mean rate (/min) | 109 | Good release (%) | 87 "
                + "| Mean force (kg) | 38.6 | Compression fraction | 79 % | Compression time | 00:18 | Pause time | 00:04 | Session time | 00:23 | Longest pause | 5 s",
                AppRun.After(output, "tap 3"));
        }

        [Fact]
        public void EditedSessionIsStoredAndShownInDetailsAndList()
        {
            var run = new AppRun();
            // The first control 3 opens the details and the second opens the edit popup; typing
            // into control 5 replaces the comment and control 1 returns to the list.
            var output = run.Run(Download.Concat(new[] { "tap 3", "tap 3", "tap Training", "tap Soft", "type 5 edited", "tap Save", "tap 1" }).ToArray());

            var popup = AppRun.After(output, "tap 3");
            // The popup opens with the stored type, surface, incident and comment already chosen.
            Assert.Contains("(item*) Clinical", popup);
            Assert.Contains("(item*) Firm", popup);
            Assert.Contains("(entry) INC-7", popup);
            Assert.Contains("(editor) first try", popup);
            // A training session shows no incident number.
            var edited = "Comment | edited | Incident:   | 00:23 | Training session | Soft surface";
            Assert.Contains(edited, AppRun.After(output, "tap Save"));
            Assert.Contains("(item) 2201001234 | Training session | Soft surface | 00:23", AppRun.After(output, "tap 1"));

            // The edit is still shown after a restart, so it was stored.
            Assert.Contains(edited, AppRun.After(run.Run("tap Sessions", "tap 3"), "tap 3"));
        }

        [Fact]
        public void SessionDeletedFromDetailsAfterConfirmation()
        {
            // Control 2 on the details page asks before deleting; Cancel keeps the details, and
            // the second ask is confirmed.
            var output = new AppRun().Run(Download.Concat(new[] { "tap 3", "tap 2", "tap Cancel", "wait 1", "tap 2", "tap Delete" }).ToArray());

            Assert.Contains("=== SessionDetailsPage ===", AppRun.After(output, "tap Cancel"));
            var list = AppRun.After(output, "tap Delete");
            Assert.Contains("(tab*) Sessions", list);
            Assert.Contains("No sessions yet", list);
        }
    }
}

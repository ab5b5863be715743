/*
 * Checks Android-side behaviour of the app in two ways. The first test scripts location broadcasts
 * and back presses through AppRun. The second starts the CPRMeter.Droid assembly through a
 * Launcher inside a MainLoop and plays Android itself: it sends installer result intents to the
 * splash activity and reads the window's status bar flag and the device id from the Prism
 * container. All screen and message lines of the second test go into one StringWriter, so the
 * final asserts can read the installer results in the order they were sent.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using AndroidHost;
using CPRMeter.Services.Interfaces;
using Prism;
using Prism.Ioc;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace CPRMeter.Tests
{
    public class PlatformTests
    {
        [Fact]
        public void LocationBroadcastsReachTheConnectPageAndBackTwiceExits()
        {
            // The four backs leave the imported session's page, warn twice at the root with a 2.5
            // s wait between, and end the app, so the last command, 'screen', is never run.
            var output = new AppRun().Run(AppRun.FirstRun.Concat(new[]
            {
                "wait 1", "location off", "tap Settings", "location on",
                "tap Sessions", "tap Import test session", "back",
                "back", "wait 2.5", "back", "back", "screen",
            }).ToArray());

            Assert.Contains("Turn on Bluetooth and location", AppRun.After(output, "location off"));
            Assert.Contains(">> Opened the location settings", AppRun.After(output, "tap Settings"));
            Assert.Contains("Searching for CPRmeters", AppRun.After(output, "location on"));

            // Back on a pushed page goes back; on the root page the first back only warns, and the warning lapses
            // after two seconds, so it takes two backs in a row to end the app.
            var backs = output.Split("\n> ").Where(s => s.StartsWith("back")).ToArray();
            // Splitting at each prompt gives one piece per command, so the pieces starting with
            // 'back' hold what each back printed.
            Assert.Equal(4, backs.Length);
            Assert.DoesNotContain("Tap again to exit", backs[0]);
            Assert.Contains("=== MainPage ===", backs[0]);
            Assert.Contains(">> Tap again to exit", backs[1]);
            Assert.Contains(">> Tap again to exit", backs[2]);
            Assert.DoesNotContain("process ended", backs[2]);
            Assert.Contains("[the app's process ended]", backs[3]);
            Assert.DoesNotContain("> screen", output);
        }

        // No screen command reaches these: the installer's result intent, the window's status bar flag, the device
        // id. The app runs from its start in this process and the test plays Android's part.
        [Fact]
        public void InstallerResultsStatusBarAndDeviceIdThroughTheStart()
        {
            // HOME is saved to be restored in finally; the new temporary directory gives this
            // start empty storage.
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("cprmeter-test-").FullName);
            Environment.SetEnvironmentVariable("CPRMETER_DEVICES", AppRun.SampleMeters);
            Environment.SetEnvironmentVariable("CPRMETER_API_URL", AppRun.LocalApiUrl);
            var screenOutput = new StringWriter();
            // Each starts at the opposite of what the asserts expect, and deviceId at null, so the
            // test fails if the lambda stops before reading them.
            bool onTimeline = true, afterTimeline = false;
            string deviceId = null;
            try
            {
                new MainLoop().Run(async () =>
                {
                    var launcher = new Launcher(Assembly.Load("CPRMeter.Droid"));
                    await launcher.StartAsync();
                    // With TextReader.Null as input the screen reads no commands of its own; only
                    // the ExecuteAsync calls below drive it.
                    var screen = new TerminalScreen(TextReader.Null, screenOutput, launcher);
                    foreach (var command in new[] { "screen", "tap No", "tap Next", "tap Sessions", "tap Import test session", "tap Timeline" })
                        await screen.ExecuteAsync(command);
                    // The flag is read with the timeline page on top, and again once back has left
                    // it.
                    onTimeline = launcher.TopActivity.Window.IsStatusBarVisible;
                    await screen.ExecuteAsync("back");
                    afterTimeline = launcher.TopActivity.Window.IsStatusBarVisible;
                    // The Prism container of the running application supplies the IPlatformService
                    // whose device id is checked below.
                    deviceId = ((PrismApplicationBase)Xamarin.Forms.Application.Current).Container.Resolve<IPlatformService>().GetDeviceId();

                    var splash = launcher.Activities[0];
                    Assert.Equal("SplashActivity", splash.GetType().Name);
                    var toSelf = new Intent(launcher.App, splash.GetType());
                    var toInstaller = new Intent(Intent.ActionInstallPackage).AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
                    // A VIEW intent without installer extras goes first; whatever it prints comes
                    // before '# 0' and is cut off by the Substring below.
                    splash.PerformNewIntent(new Intent("android.intent.action.VIEW"));
                    // Each case sends a status and a message; the last two also carry a confirm
                    // intent, one for the app's own splash activity and one for the installer.
                    foreach (var (status, confirm) in new (int, Intent)[] { (0, null), (5, null), (42, null), (-1, toSelf), (-1, toInstaller) })
                    {
                        var result = new Intent("com.example.android.apis.content.SESSION_API_PACKAGE_INSTALLED")
                            .PutExtra(PackageInstaller.ExtraStatus, status)
                            .PutExtra(PackageInstaller.ExtraStatusMessage, "status " + status);
                        if (confirm != null)
                            result.PutExtra(Intent.ExtraIntent, confirm);
                        // The marker line before each intent ties every printed line to its
                        // status; the case aimed at the splash activity prints nothing after its
                        // marker.
                        screenOutput.WriteLine("# " + status);
                        splash.PerformNewIntent(result);
                    }
                    // Only NewTask may remain, so handling the result has to clear
                    // GrantReadUriPermission, set above, from the installer intent.
                    Assert.Equal(ActivityFlags.NewTask, toInstaller.Flags);
                    launcher.Stop();
                });
            }
            finally
            {
                // Only HOME is restored; CPRMETER_DEVICES and CPRMETER_API_URL stay set for the
                // rest of the process.
                Environment.SetEnvironmentVariable("HOME", home);
            }

            var text = screenOutput.ToString();
            Assert.Contains("=== TimelinePage ===", text);
            Assert.False(onTimeline);
            Assert.True(afterTimeline);
            Assert.Matches("^[0-9a-f]{16}$", deviceId);
            var results = text.Substring(text.IndexOf("# 0", StringComparison.Ordinal));
            // Blank lines are dropped and line ends trimmed, so only the text of each line is
            // compared.
            Assert.Equal(new[]
            {
                "# 0", ">> Install succeeded!",
                "# 5", ">> Install failed! 5, status 5",
                "# 42", ">> Unrecognized status received from installer: 42",
                "# -1",
                "# -1", ">> Package installer: there was a problem parsing the package",
            }, results.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd()));
        }
    }
}

// Stand-in for Android's launcher and activity manager (no Android here): starts the app's MainLauncher activity,
// drives the activities' lifecycle and their StartActivity/Finish, delivers the platform's broadcasts, and passes
// the screen's back key, Bluetooth and location switches to the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Provider;
using AndroidX.Core.Content;
using Plugin.BluetoothLE;
using Xamarin.Forms.Platform.Android;
using Scanner = Zalrevel.Ble.Scanner;
using XApplication = Xamarin.Forms.Application;

namespace AndroidHost
{
    public sealed partial class Launcher : IScreenHost
    {
        const string ProvidersChanged = "android.location.PROVIDERS_CHANGED";

        readonly Assembly _package;
        readonly List<Activity> _stack = new List<Activity>();
        readonly TaskCompletionSource<string> _ended = new TaskCompletionSource<string>();

        public Launcher(Assembly package)
        {
            _package = package;
            XDocument manifest;
            using (var stream = package.GetManifestResourceStream("AndroidManifest.xml") ?? throw new InvalidOperationException("No AndroidManifest.xml in " + package.GetName().Name))
                manifest = XDocument.Load(stream);
            App = new Application((string)manifest.Root.Attribute("package"), package);
        }

        public Application App { get; }

        public IReadOnlyList<Activity> Activities => _stack;

        public Activity TopActivity => _stack.LastOrDefault();

        // Completes with why the app ended ("killed" or "finished").
        public Task<string> Ended => _ended.Task;

        // Runs the app from CPRMeter.Droid on the terminal: commands from input, the screen to output, until quit,
        // the end of input, or the app's process ends.
        public static int Run(TextReader input, TextWriter output)
        {
            // Like an app's data folder on a phone, $HOME is the process's working folder (where a legacy CPRMeterDb.db3 is found).
            Directory.SetCurrentDirectory(Environment.GetEnvironmentVariable("HOME") ?? ".");
            var loop = new MainLoop();
            loop.Run(async () =>
            {
                var launcher = new Launcher(Assembly.Load("CPRMeter.Droid"));
                await launcher.StartAsync();
                var screen = new TerminalScreen(new EndingReader(input, launcher.Ended), output, launcher);
                var ended = await Task.WhenAny(screen.RunAsync(), launcher.Ended);
                if (ended == launcher.Ended)
                    output.WriteLine("[the app's process ended]");
                launcher.Stop();
            });
            return 0;
        }

        // A fresh process: the app's context, then the MainLauncher activity; returns once the app shows a page.
        public async Task StartAsync(TimeSpan? timeout = null)
        {
            ActivityThread.Reset();
            ActivityThread.StartActivity = StartActivity;
            ActivityThread.FinishActivity = Finish;
            ActivityThread.Resolve = Resolve;
            Android.OS.Process.KillHandler = () => _ended.TrySetResult("killed");
            LocationManager.LocationEnabled = true;
            Application.Context = App;
            XApplication.Current = null;

            var main = _package.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                       ?? throw new InvalidOperationException("No activity with MainLauncher = true in " + _package.GetName().Name);
            StartActivity(App, new Intent(App, main) { Action = "android.intent.action.MAIN" }.AddFlags(ActivityFlags.NewTask));

            var limit = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(15));
            while (XApplication.Current?.MainPage == null && !_ended.Task.IsCompleted && DateTime.UtcNow < limit)
                await Task.Delay(20);
        }

        // The process goes: the host's hooks are let go.
        public void Stop()
        {
            _ended.TrySetResult("stopped");
            ActivityThread.StartActivity = null;
            ActivityThread.FinishActivity = null;
            ActivityThread.Resolve = null;
            Android.OS.Process.KillHandler = null;
        }

        public void Back() => TopActivity?.OnBackPressed();

        public void Bluetooth(bool on)
        {
            Scanner.IsBluetoothOn = on;
            CrossBleAdapter.Current.SetStatus(on ? AdapterStatus.PoweredOn : AdapterStatus.PoweredOff);
        }

        // The location switch; Android broadcasts PROVIDERS_CHANGED when it flips.
        public void Location(bool on)
        {
            if (LocationManager.LocationEnabled == on)
                return;
            LocationManager.LocationEnabled = on;
            App.SendBroadcast(new Intent(ProvidersChanged));
        }

        void StartActivity(Context from, Intent intent)
        {
            if (!(from is Activity) && (intent.Flags & ActivityFlags.NewTask) == 0)
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            var type = intent.ComponentType;
            if (type == null)
            {
                OpenOtherApp(intent);
                return;
            }
            var attribute = type.GetCustomAttribute<ActivityAttribute>();
            var top = TopActivity;
            // A singleTop activity already on top only gets PerformNewIntent here, while Android
            // pauses it before onNewIntent and resumes it afterwards, so no pause/resume pair runs
            // around the new intent.
            if (top != null && top.GetType() == type && attribute?.LaunchMode == LaunchMode.SingleTop)
            {
                top.PerformNewIntent(intent);
                return;
            }

            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.RequestedOrientation = attribute?.ScreenOrientation ?? ScreenOrientation.Unspecified;
            activity.SetTheme(attribute?.Theme);
            top?.PerformPause();
            _stack.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            top?.PerformStop();
        }

        void Finish(Activity activity)
        {
            var index = _stack.IndexOf(activity);
            if (index < 0)
                return;
            var wasTop = activity == TopActivity;
            if (wasTop)
                activity.PerformPause();
            _stack.RemoveAt(index);
            var next = TopActivity;
            if (wasTop && next != null)
            {
                next.PerformRestart();
                next.PerformStart();
                next.PerformResume();
            }
            activity.PerformStop();
            activity.PerformDestroy();
            if (_stack.Count == 0)
                _ended.TrySetResult("finished");
        }

        // What the phone's other apps would open for the app's implicit intents.
        static ComponentName Resolve(Intent intent) => intent.Action == Intent.ActionInstallPackage
            ? new ComponentName("com.android.packageinstaller", "com.android.packageinstaller.InstallStart")
            : null;

        void OpenOtherApp(Intent intent)
        {
            switch (intent.Action)
            {
                case Settings.ActionLocationSourceSettings:
                    Xamarin.Essentials.HostScreen.Show("Opened the location settings (location on|off switches it).");
                    break;
                case Intent.ActionInstallPackage:
                    var path = intent.Data == null ? null : FileProvider.GetPathForUri(App, intent.Data);
                    var file = path == null ? null : new FileInfo(path);
                    // Android would open the package installer's own screen, and this branch
                    // installs nothing: it only shows a line with the file's path and size, or a
                    // parse-problem message when the URI maps to no non-empty file.
                    Xamarin.Essentials.HostScreen.Show(file != null && file.Exists && file.Length > 0
                        ? "Package installer: install " + file.FullName + " (" + file.Length + " bytes)?"
                        : "Package installer: there was a problem parsing the package " + intent.Data);
                    break;
                default:
                    // Any other implicit intent throws here, including one with an action a phone
                    // would normally hand to whichever installed app handles it, such as a browser
                    // for a web link.
                    throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
        }

        // Input that ends (null line) once the app's process has ended, so the screen stops reading.
        sealed class EndingReader : TextReader
        {
            readonly TextReader _inner;
            readonly Task _ended;

            public EndingReader(TextReader inner, Task ended)
            {
                _inner = inner;
                _ended = ended;
            }

            /// <summary>
            /// Once Ended completes, every read returns end of input right away, even if the inner
            /// reader still holds lines.
            /// </summary>
            public override string ReadLine() => _ended.IsCompleted ? null : _inner.ReadLine();

            public override int Peek() => _ended.IsCompleted ? -1 : _inner.Peek();

            public override int Read() => _ended.IsCompleted ? -1 : _inner.Read();
        }
    }
}

// Stand-in for Xamarin.Forms.Platform.Android's platform services (no Android here): the IPlatformServices that
// Forms.Init installs, run on the MainLoop, and page alerts held for the terminal screen to answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class HeadlessPlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;

        public HeadlessPlatformServices(MainLoop loop)
        {
            _loop = loop ?? throw new ArgumentNullException(nameof(loop));
        }

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is always Light here, whereas Forms on Android reports the device's night-mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public bool IsInvokeRequired => !_loop.IsCurrent;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        // Timers tick on the loop; a short timer counts as pending work until its first tick, so the screen
        // waits for it before printing.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var pending = interval <= TimeSpan.FromSeconds(1) ? 1 : 0;
            _loop.AddBusy(pending);
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (pending == 1)
                {
                    pending = 0;
                    _loop.AddBusy(-1);
                }
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    timer.Dispose();
                    throw;
                }
                if (again)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new LoopTicker(_loop);

        // No native views: a rough size from the element's kind and text, so layout code gets plausible numbers.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width;
            double height;
            switch (view)
            {
                case Label label:
                    var text = label.Text ?? label.FormattedText?.ToString() ?? "";
                    width = Math.Max(1, text.Length) * 8;
                    height = 20 * Math.Max(1, text.Split('\n').Length);
                    break;
                case Button button:
                    width = (button.Text ?? "").Length * 8 + 32;
                    height = 48;
                    break;
                case InputView _:
                    width = 200;
                    height = 44;
                    break;
                case Image _:
                case ImageButton _:
                    width = height = 48;
                    break;
                case Switch _:
                    width = 50;
                    height = 30;
                    break;
                default:
                    width = height = 40;
                    break;
            }
            if (!double.IsInfinity(widthConstraint) && widthConstraint >= 0 && width > widthConstraint)
            {
                height *= Math.Ceiling(width / Math.Max(1, widthConstraint));
                width = widthConstraint;
            }
            if (!double.IsInfinity(heightConstraint) && heightConstraint >= 0 && height > heightConstraint)
                height = heightConstraint;
            return new SizeRequest(new Size(width, height));
        }

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Every name gives Color.Default here, whereas the Android services look the name up among
        /// the platform's named colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        // No image is loaded from a URI in the app.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        /// <summary>
        /// This throws here, whereas the Android services return the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("Isolated storage is not available headless.");

        // Nothing in the app opens links or quits through Forms.
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication()
        {
        }

        sealed class LoopTicker : Ticker
        {
            readonly MainLoop _loop;
            Timer _timer;

            public LoopTicker(MainLoop loop)
            {
                _loop = loop;
            }

            protected override void EnableTimer()
            {
                if (_timer != null)
                    return;
                _loop.AddBusy(1);
                // Frames come from a fixed 16 ms thread-pool timer posted to the loop, not from
                // the display's frame callbacks as on Android. An enabled ticker counts as busy,
                // so Pump does not go idle during an animation.
                _timer = new Timer(_ => _loop.Post(__ => SendSignals(), null), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                if (_timer == null)
                    return;
                _timer.Dispose();
                _timer = null;
                _loop.AddBusy(-1);
            }
        }
    }

    // A page alert waiting for the user; the terminal screen shows it over the page.
    public sealed class HeadlessDialog
    {
        readonly Action<int> _answer;

        internal HeadlessDialog(string kind, string title, string message, IList<string> buttons, int cancelIndex, Action<int> answer)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.ToArray();
            CancelIndex = cancelIndex;
            _answer = answer;
        }

        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public int CancelIndex { get; }

        // Index into Buttons; -1 dismisses it like the back key.
        public void Answer(int index)
        {
            Headless.Dialogs.Remove(this);
            _answer(index);
        }
    }

    public static class Headless
    {
        static readonly object Subscriber = new object();

        // Pending page alerts, oldest first.
        public static List<HeadlessDialog> Dialogs { get; } = new List<HeadlessDialog>();

        public static void Install(MainLoop loop)
        {
            loop = loop ?? MainLoop.Current ?? new MainLoop();
            Device.PlatformServices = new HeadlessPlatformServices(loop);
            // The system resources here are an empty dictionary, so the Device.Styles entries that
            // Android provides resolve to nothing.
            DependencyService.Register<ISystemResourcesProvider, EmptySystemResources>();
            // Application.Properties live only in memory for this process, whereas the Android
            // deserializer saves them to a file between runs.
            DependencyService.RegisterSingleton<IDeserializer>(new InMemoryDeserializer());
            // The idiom is always Phone here, whereas Forms on Android picks Tablet for large
            // screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Dialogs.Clear();

            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
            {
                var buttons = new List<string>();
                if (args.Accept != null)
                    buttons.Add(args.Accept);
                if (args.Cancel != null)
                    buttons.Add(args.Cancel);
                Dialogs.Add(new HeadlessDialog("Alert", args.Title, args.Message, buttons, buttons.Count - 1,
                    i => args.SetResult(i == 0 && args.Accept != null)));
            });
        }

        static readonly PropertyInfo IsPlatformEnabledProperty =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        // Marks a page as shown by a platform, which releases its queued alerts; true when it was not yet.
        public static bool EnablePlatform(VisualElement element)
        {
            if (element == null || IsPlatformEnabledProperty == null || (bool)IsPlatformEnabledProperty.GetValue(element))
                return false;
            IsPlatformEnabledProperty.SetValue(element, true);
            return true;
        }

        sealed class EmptySystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class InMemoryDeserializer : IDeserializer
        {
            IDictionary<string, object> _properties = new Dictionary<string, object>();

            public Task<IDictionary<string, object>> DeserializePropertiesAsync() =>
                Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(_properties));

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                _properties = new Dictionary<string, object>(properties);
                return Task.CompletedTask;
            }
        }
    }
}

// Stand-in for the Android renderers and the touch screen (no Android here): prints the top Xamarin.Forms page as
// text and acts on its controls from typed commands, on the MainLoop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed partial class TerminalScreen
    {
        readonly TextReader _input;
        readonly TextWriter _output;
        readonly IScreenHost _host;
        readonly object _outputLock = new object();
        List<Control> _controls = new List<Control>();
        bool _rendered;
        TaskCompletionSource<string> _pick;
        string _pickPrompt;
        Page _shownPage;
        Page _topPage;

        public TerminalScreen(TextReader input, TextWriter output, IScreenHost host)
        {
            _input = input;
            _output = output;
            _host = host;
            MainLoop.Current.UnhandledException += e =>
            {
                Print("!! " + e.GetType().Name + ": " + e.Message);
                Console.Error.WriteLine(e);
            };
            Xamarin.Essentials.HostScreen.Show = Show;
            Xamarin.Essentials.HostScreen.Ask = Ask;
        }

        // How long the app must stay quiet before the screen prints, and the most a command waits for that.
        public TimeSpan Idle { get; set; } = TimeSpan.FromMilliseconds(150);

        public TimeSpan SettleLimit { get; set; } = TimeSpan.FromSeconds(3);

        public async Task RunAsync()
        {
            Settle();
            Write(Render());
            while (true)
            {
                var line = await Task.Run(() => _input.ReadLine());
                if (line == null)
                    break;
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                Print("> " + line);
                if (line.Equals("quit", StringComparison.OrdinalIgnoreCase) || line.Equals("exit", StringComparison.OrdinalIgnoreCase))
                    break;
                await ExecuteAsync(line);
            }
        }

        public async Task ExecuteAsync(string command)
        {
            command = (command ?? "").Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            if (!_rendered)
                Render();
            string error;
            try
            {
                error = await RunCommandAsync(verb, rest);
            }
            catch (Exception e)
            {
                error = "!! " + e.GetType().Name + ": " + e.Message;
                Console.Error.WriteLine(e);
            }
            if (error != null)
            {
                Print(error);
                return;
            }
            if (verb == "quit" || verb == "exit")
                return;
            Settle();
            Write(Render());
        }

        async Task<string> RunCommandAsync(string verb, string rest)
        {
            switch (verb)
            {
                case "tap":
                    return await TapAsync(rest);
                case "type":
                    return TypeText(rest);
                case "back":
                    if (Headless.Dialogs.Count > 0)
                    {
                        var dialog = Headless.Dialogs[Headless.Dialogs.Count - 1];
                        dialog.Answer(dialog.CancelIndex);
                    }
                    else
                        _host.Back();
                    return null;
                case "pick":
                    if (_pick == null)
                        return "Nothing is asking for a file.";
                    var pick = _pick;
                    _pick = null;
                    _pickPrompt = null;
                    pick.TrySetResult(rest.Length == 0 ? null : rest.Trim('"'));
                    return null;
                case "bluetooth":
                case "location":
                    bool on;
                    if (rest.Equals("on", StringComparison.OrdinalIgnoreCase))
                        on = true;
                    else if (rest.Equals("off", StringComparison.OrdinalIgnoreCase))
                        on = false;
                    else
                        return "Usage: " + verb + " on|off";
                    if (verb == "bluetooth")
                        _host.Bluetooth(on);
                    else
                        _host.Location(on);
                    return null;
                case "wait":
                    if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                        return "Usage: wait <seconds>";
                    MainLoop.Current.Pump(null, TimeSpan.FromSeconds(seconds));
                    return null;
                case "screen":
                case "quit":
                case "exit":
                    return null;
                default:
                    return "Unknown command '" + verb + "'. Commands: tap N|text, type N text, back, pick [path], bluetooth on|off, location on|off, wait S, screen, quit";
            }
        }

        async Task<string> TapAsync(string rest)
        {
            if (rest.Length == 0)
                return "Usage: tap N | tap <text> | tap N x y";
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Control control;
            var args = new string[0];
            if (int.TryParse(parts[0], out var number))
            {
                if (number < 1 || number > _controls.Count)
                    return "No control " + number + " (1-" + _controls.Count + ").";
                control = _controls[number - 1];
                args = parts.Skip(1).ToArray();
            }
            else
            {
                control = _controls.FirstOrDefault(c => string.Equals(c.Text, rest, StringComparison.OrdinalIgnoreCase))
                    ?? _controls.FirstOrDefault(c => c.Text != null && c.Text.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0);
                if (control == null)
                    return "No control matches '" + rest + "'.";
            }
            // A touch screen ignores a disabled control without a word. Here, tapping or typing
            // into one reports an error and skips the re-render.
            if (control.Disabled)
                return "Control " + control.Number + " is disabled.";
            if (control.Tap == null)
                return "Control " + control.Number + " cannot be tapped; use type.";
            return await control.Tap(args);
        }

        string TypeText(string rest)
        {
            var space = rest.IndexOf(' ');
            var first = space < 0 ? rest : rest.Substring(0, space);
            var text = space < 0 ? "" : rest.Substring(space + 1);
            if (!int.TryParse(first, out var number) || number < 1 || number > _controls.Count)
                return "Usage: type N <text> (N from 1 to " + _controls.Count + ")";
            var control = _controls[number - 1];
            if (control.Type == null)
                return "Control " + number + " takes no text.";
            if (control.Disabled)
                return "Control " + number + " is disabled.";
            return control.Type(text);
        }

        Task<string> Ask(string prompt)
        {
            _pick?.TrySetResult(null);
            _pick = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pickPrompt = prompt;
            Print(">> " + prompt + " (answer: pick <path>, or pick to cancel)");
            return _pick.Task;
        }

        // Lets posted work, bindings, short timers and animations run until the app is quiet.
        void Settle()
        {
            var loop = MainLoop.Current;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                EnablePages();
                var left = SettleLimit - clock.Elapsed;
                if (left <= TimeSpan.Zero)
                    break;
                loop.Pump(Idle, left);
            }
            while (EnablePages() && clock.Elapsed < SettleLimit);
        }

        // Pages in the app count as shown by a platform, so their alerts come through.
        bool EnablePages()
        {
            var main = Application.Current?.MainPage;
            if (main == null)
                return false;
            var any = false;
            foreach (var page in AllPages(main).Concat(main.Navigation.ModalStack.SelectMany(AllPages)).ToList())
                any |= Headless.EnablePlatform(page);

            // Appearing/Disappearing as the platform sends them: for the modal or main page (it passes them on to
            // its current page) and for the page on top.
            var shown = main.Navigation.ModalStack.LastOrDefault() ?? main;
            var top = TopPage();
            if (shown != _shownPage || top != _topPage)
            {
                if (top != _topPage)
                    _topPage?.SendDisappearing();
                if (shown != _shownPage)
                    _shownPage?.SendDisappearing();
                _shownPage = shown;
                _topPage = top;
                shown.SendAppearing();
                top?.SendAppearing();
                any = true;
            }
            return any;
        }

        static IEnumerable<Page> AllPages(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> children = Enumerable.Empty<Page>();
            if (page is NavigationPage navigation)
                children = navigation.Navigation.NavigationStack;
            foreach (var child in children.ToList())
                foreach (var p in AllPages(child))
                    yield return p;
        }

        // What the platform did (toasts, opened links, shares), printed as it happens.
        void Show(string text) => Print(">> " + text);

        void Print(string line)
        {
            lock (_outputLock)
            {
                _output.WriteLine(line);
                _output.Flush();
            }
        }

        void Write(string text)
        {
            lock (_outputLock)
            {
                _output.Write(text);
                _output.Flush();
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CPRMeter.Tests
{
    /// <summary>
    /// Runs the app from its start (the host program of stubs/AndroidHost: launcher → SplashActivity → MainActivity →
    /// App) in a process of its own, with a fresh HOME, a meters file and a script of screen commands; returns what the
    /// terminal screen printed.
    /// </summary>
    public sealed class AppRun
    {
        public static readonly string Bin = AppContext.BaseDirectory;

        public static readonly string SampleMeters = Path.GetFullPath(Path.Combine(Bin, "../../../../../stubs/Zalrevel.Ble/meters.sample.json"));

        // Answers the first-run consent (No) and the permissions popup.
        public static readonly string[] FirstRun = { "tap No", "tap Next" };

        public string Home { get; } = Directory.CreateTempSubdirectory("cprmeter-test-").FullName;

        public string Meters { get; set; } = SampleMeters;

        // The update server's address points at this machine (nothing listens there unless a test starts it).
        public const string LocalApiUrl = "http://127.0.0.1:9/api/";

        public Dictionary<string, string> Environment { get; } = new Dictionary<string, string> { ["CPRMETER_API_URL"] = LocalApiUrl };

        public string Preferences => File.ReadAllText(Path.Combine(Home, ".local/share/cprmeter/preferences.json"));

        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(Bin, "AndroidHost.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = Home;
            start.Environment["CPRMETER_DEVICES"] = Meters;
            foreach (var pair in Environment)
                start.Environment[pair.Key] = pair.Value;
            using var process = Process.Start(start);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
                throw new TimeoutException(output.Result);
            }
            return output.Result + error.Result;
        }

        // The screen printed after the command that starts with this text (the last one when it repeats).
        public static string After(string output, string command)
        {
            var index = output.LastIndexOf("> " + command, StringComparison.Ordinal);
            Assert(index >= 0, "no command " + command + " in\n" + output);
            var end = output.IndexOf("\n> ", index + 2, StringComparison.Ordinal);
            return end < 0 ? output.Substring(index) : output.Substring(index, end - index);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new Xunit.Sdk.XunitException(message);
        }
    }
}

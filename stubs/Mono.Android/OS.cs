// Stand-in for Mono.Android's Android.OS (no Android here): Bundle, Handler on the caller's loop, Process, Build.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public int GetInt(string key) => _values.TryGetValue(key, out var value) && value is int number ? number : 0;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value as Java.Lang.Object : null;

        public void PutInt(string key, int value) => _values[key] = value;

        public void PutString(string key, string value) => _values[key] = value;

        public void Put(string key, Java.Lang.Object value) => _values[key] = value;
    }

    // Runs callbacks on the loop (SynchronizationContext) it was created on, like a Handler on the main Looper.
    public class Handler : Java.Lang.Object
    {
        readonly SynchronizationContext _looper = SynchronizationContext.Current;

        public bool PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                if (_looper != null)
                    _looper.Post(__ => action(), null);
                else
                    action();
            }, null, delayMillis, Timeout.Infinite);
            return true;
        }
    }

    public static class Process
    {
        // Host knob: what killing this app's process does. Unset, the program flushes its output and exits.
        public static Action KillHandler { get; set; }

        public static int MyPid() => Environment.ProcessId;

        public static void KillProcess(int pid)
        {
            if (pid != MyPid())
                return;
            if (KillHandler != null)
            {
                KillHandler();
                return;
            }
            Console.Out.Flush();
            Environment.Exit(0);
        }
    }

    public enum BuildVersionCodes
    {
        P = 28,
    }

    public static class Build
    {
        public static class VERSION
        {
            // The head's version checks have no callers.
            public static BuildVersionCodes SdkInt => throw new NotSupportedException();
        }
    }
}

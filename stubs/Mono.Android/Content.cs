// Stand-in for Mono.Android's Android.Content and Android.Content.PM (no Android here): contexts, intents and
// broadcasts, delivered by this process to the receivers it registered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string ConnectivityService = "connectivity";

        // Receivers registered in this process, with the loop they were registered on (Android delivers on it).
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, SynchronizationContext Loop, Context Context)> Receivers =
            new List<(BroadcastReceiver, IntentFilter, SynchronizationContext, Context)>();

        // Everything but the application itself asks the application (Android's ContextWrapper).
        public virtual Resources Resources => Application.Context.Resources;

        public virtual string PackageName => Application.Context.PackageName;

        public virtual PackageManager PackageManager => Application.Context.PackageManager;

        public virtual ContentResolver ContentResolver => Application.Context.ContentResolver;

        public virtual Java.Lang.Object GetSystemService(string name) => Application.Context.GetSystemService(name);

        // The head's string lookups have no callers.
        public string GetString(int resId) => throw new NotSupportedException();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>
        /// No NewTask check is made here, while Android refuses to start an activity from a context
        /// that is not an activity unless the intent carries that flag.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            var start = ActivityThread.StartActivity ?? throw new ActivityNotFoundException("No activity manager runs in this process.");
            start(this, intent);
        }

        /// <summary>
        /// This always returns null because the stub keeps no sticky broadcasts, while Android
        /// returns the latest sticky intent the filter matches.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
                Receivers.Add((receiver, filter, SynchronizationContext.Current, this));
            return null;
        }

        /// <summary>
        /// Android reports an unknown receiver with IllegalArgumentException, which Mono.Android
        /// raises as Java.Lang.IllegalArgumentException, not as System.ArgumentException.
        /// </summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers)
            {
                if (Receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                    throw new ArgumentException("Receiver not registered: " + receiver);
            }
        }

        // Delivers to every receiver whose filter has the intent's action: right away on its own loop, else posted there.
        public void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter, SynchronizationContext Loop, Context Context)> targets;
            lock (Receivers)
                targets = Receivers.Where(r => r.Filter.HasAction(intent.Action)).ToList();
            foreach (var target in targets)
            {
                // Android's sendBroadcast always returns before any receiver runs, but here a
                // receiver with no loop, or on the caller's loop, runs inline. Only the action is
                // matched here, so the intent's component, categories and data are ignored.
                if (target.Loop == null || target.Loop == SynchronizationContext.Current)
                    target.Receiver.OnReceive(target.Context, intent);
                else
                    target.Loop.Post(_ => target.Receiver.OnReceive(target.Context, intent), null);
            }
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly List<string> _actions = new List<string>();

        public IntentFilter(string action)
        {
            _actions.Add(action);
        }

        public void AddAction(string action) => _actions.Add(action);

        public bool HasAction(string action) => _actions.Contains(action);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        GrantPersistableUriPermission = 0x40,
        GrantPrefixUriPermission = 0x80,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionInstallPackage = "android.intent.action.INSTALL_PACKAGE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, System.Type type)
        {
            ComponentType = type;
            // This uses the managed type's full name, while in Mono.Android the component names
            // the Java class generated for the type.
            Component = new ComponentName(packageContext?.PackageName, type.FullName);
        }

        public string Action { get; set; }

        public ComponentName Component { get; set; }

        // The managed class the component names.
        public System.Type ComponentType { get; }

        public Bundle Extras { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public void RemoveFlags(ActivityFlags flags) => Flags &= ~flags;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            (Extras ??= new Bundle()).PutInt(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            (Extras ??= new Bundle()).PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            (Extras ??= new Bundle()).Put(name, value);
            return this;
        }

        public ComponentName ResolveActivity(PackageManager pm) => pm.ResolveActivity(this);

        public override string ToString() => "Intent { act=" + Action + " cmp=" + Component?.ClassName + " dat=" + Data + " typ=" + Type + " }";
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string packageName, string className)
        {
            PackageName = packageName;
            ClassName = className;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum PackageInstallStatus
    {
        PendingUserAction = -1,
        Success = 0,
        Failure = 1,
        FailureBlocked = 2,
        FailureAborted = 3,
        FailureInvalid = 4,
        FailureConflict = 5,
        FailureStorage = 6,
        FailureIncompatible = 7,
    }

    public class PackageInstaller : Java.Lang.Object
    {
        public const string ExtraStatus = "android.content.pm.extra.STATUS";
        public const string ExtraStatusMessage = "android.content.pm.extra.STATUS_MESSAGE";
    }

    /// <summary>
    /// Android's resolveActivity also takes flags and returns a ResolveInfo, while this one returns
    /// the ComponentName itself.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        // The component that would handle the intent: the one it names, else what the host can open, else null.
        public ComponentName ResolveActivity(Intent intent) => intent.Component ?? ActivityThread.Resolve?.Invoke(intent);
    }
}

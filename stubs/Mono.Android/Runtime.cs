// Stand-in for Mono.Android's runtime glue, Android.Util and the framework resource ids (no Android here).
using System;

namespace Android
{
    // Framework resources (android.R).
    public sealed class Resource
    {
        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public sealed class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        // The host raises this for an exception that would end the app on Android.
        public static void RaiseThrowable(Exception exception) => UnhandledExceptionRaiser?.Invoke(null, new RaiseThrowableEventArgs(exception));
    }

    public static class ResourceIdManager
    {
        // The ids are constants of the app's Resource class already; nothing to update off Android.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
    }

    public static class Log
    {
        // Logcat stands in as the debug trace.
        public static int Info(string tag, string msg)
        {
            System.Diagnostics.Debug.WriteLine("I/" + tag + ": " + msg);
            return 0;
        }
    }
}

// Stand-in for the Android main (UI) thread's Looper, which Xamarin.Forms.Platform.Android runs on (no Android here):
// a single-threaded SynchronizationContext that the host, Forms and the terminal screen all run on.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class MainLoop : SynchronizationContext
    {
        BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        Thread _thread;
        int _busy;

        public MainLoop()
        {
            Current = this;
        }

        // The loop the app runs on (the last one created or run).
        public static new MainLoop Current { get; private set; }

        // Raised on the loop when posted work throws; without a handler the exception is written to stderr.
        public event Action<Exception> UnhandledException;

        public bool IsCurrent => _thread != null && Thread.CurrentThread == _thread;

        // Work that will post to the loop soon (short timers before their first tick, running animations);
        // Pump does not call the loop idle while this is above zero.
        internal void AddBusy(int delta) => Interlocked.Add(ref _busy, delta);

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                _queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The loop has finished; late timer ticks are dropped.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent || _thread == null)
            {
                d(state);
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
                if (error != null)
                    throw error;
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        // Runs main on this thread and pumps posted work until main's task completes.
        public void Run(Func<Task> main)
        {
            if (_queue.IsAddingCompleted)
                _queue = new BlockingCollection<(SendOrPostCallback, object)>();
            var previousThread = _thread;
            var previous = SynchronizationContext.Current;
            _thread = Thread.CurrentThread;
            Current = this;
            SetSynchronizationContext(this);
            try
            {
                Task task;
                try
                {
                    task = main();
                }
                catch (Exception e)
                {
                    task = Task.FromException(e);
                }
                var queue = _queue;
                task.ContinueWith(_ => queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var item in queue.GetConsumingEnumerable())
                    Execute(item);
                task.GetAwaiter().GetResult();
            }
            finally
            {
                SetSynchronizationContext(previous);
                _thread = previousThread;
            }
        }

        // Runs posted work on the calling (loop) thread until nothing has run for `idle` and no short timer or
        // animation is pending, or until `max` has passed. With idle = null it runs for the whole of `max`.
        public void Pump(TimeSpan? idle, TimeSpan max)
        {
            if (!IsCurrent)
                throw new InvalidOperationException("MainLoop.Pump must be called on the loop's thread.");
            var clock = Stopwatch.StartNew();
            var lastWork = TimeSpan.Zero;
            while (clock.Elapsed < max)
            {
                var wait = max - clock.Elapsed;
                if (wait > TimeSpan.FromMilliseconds(10))
                    wait = TimeSpan.FromMilliseconds(10);
                if (wait < TimeSpan.Zero)
                    wait = TimeSpan.Zero;
                if (_queue.TryTake(out var item, wait))
                {
                    Execute(item);
                    lastWork = clock.Elapsed;
                    continue;
                }
                if (idle.HasValue && Volatile.Read(ref _busy) <= 0 && clock.Elapsed - lastWork >= idle.Value)
                    return;
            }
        }

        void Execute((SendOrPostCallback callback, object state) item)
        {
            try
            {
                item.callback(item.state);
            }
            catch (Exception e)
            {
                var handler = UnhandledException;
                if (handler != null)
                    handler(e);
                else
                    Console.Error.WriteLine("Unhandled exception on the main loop: " + e);
            }
        }
    }
}

using System;
using System.Threading.Tasks;

namespace CPRMeter.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Runs the task without awaiting it; a failure is written to the console instead of
        /// going unobserved.
        /// </summary>
        public static void Forget(this Task task)
        {
            task?.ContinueWith(t => Console.WriteLine($"Background task failed: {t.Exception?.GetBaseException().Message}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

// Stand-in for Zalrevel.Dfu (the meter maker's DFU library, not served here): one running firmware transfer.
// Task completes when the transfer ends (faults when it fails); ProgressChanged reports 0..100.
using System;
using System.Threading.Tasks;

namespace Zalrevel.Dfu
{
    public class SharedDfuInstallation
    {
        private readonly TaskCompletionSource<bool> _completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task Task => _completion.Task;

        public event EventHandler<int> ProgressChanged;

        public void ReportProgress(int percent)
        {
            ProgressChanged?.Invoke(this, Math.Max(0, Math.Min(100, percent)));
        }

        public void Complete()
        {
            ReportProgress(100);
            _completion.TrySetResult(true);
        }

        public void Fail(Exception error)
        {
            if (_completion.TrySetException(error))
            {
                // Nobody may await a failed transfer; observe it so it is not reported as unobserved.
                _ = _completion.Task.Exception;
            }
        }
    }
}

using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CPRMeter.Helpers
{
    /// <summary>
    /// An async command that runs one execution at a time: taps while a run is still going, or
    /// during the delay after it, are ignored.
    /// </summary>
    public class SingleExecutionCommand : ICommand
    {
        private readonly Func<object, Task> _func;
        private readonly int _delayMillisec;
        private bool _isExecuting;

        private SingleExecutionCommand(Func<object, Task> func, int delayMillisec)
        {
            _func = func;
            _delayMillisec = delayMillisec;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public static SingleExecutionCommand FromFunc(Func<Task> func, int delayMillisec = 400)
        {
            return new SingleExecutionCommand(_ => func(), delayMillisec);
        }

        public static SingleExecutionCommand FromFunc<T>(Func<T, Task> func, int delayMillisec = 400)
        {
            return new SingleExecutionCommand(parameter => func(parameter is T value ? value : default), delayMillisec);
        }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter)
        {
            if (_isExecuting)
            {
                return;
            }

            _isExecuting = true;
            try
            {
                await _func(parameter);
                if (_delayMillisec > 0)
                {
                    await Task.Delay(_delayMillisec);
                }
            }
            catch (Exception e)
            {
                // A command has no caller to hand the exception to; it is logged and the command
                // stays usable.
                Console.WriteLine($"Command failed: {e}");
            }
            finally
            {
                _isExecuting = false;
            }
        }
    }
}

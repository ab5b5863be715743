// Stand-in for Prism.Core 7.2 (not served here): BindableBase and DelegateCommand, written from this app's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref storage, value, propertyName))
                return false;
            onChanged?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        /// <summary>Prism 7.2 still has it (obsolete there, removed in 8.0); the models call it.</summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public event EventHandler CanExecuteChanged;

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        /// <summary>Raises CanExecuteChanged on the thread the command was created on.</summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            if (_synchronizationContext != null && _synchronizationContext != SynchronizationContext.Current)
                _synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            else
                handler(this, EventArgs.Empty);
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute();

        protected override void Execute(object parameter) => Execute();

        protected override bool CanExecute(object parameter) => CanExecute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter) => _execute(parameter);

        public bool CanExecute(T parameter) => _canExecute(parameter);

        protected override void Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);

        protected override bool CanExecute(object parameter) => CanExecute(parameter == null ? default : (T)parameter);
    }
}

// Stand-in for Prism.Core 7.2 (not served here): BindableBase and DelegateCommand, written from this app's calls.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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
        /// <summary>Nothing in the app changes whether a command can run, so this is never raised.</summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> executeMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        public void Execute(T parameter) => _execute(parameter);

        protected override void Execute(object parameter) => Execute(parameter == null ? default : (T)parameter);

        protected override bool CanExecute(object parameter) => true;
    }
}

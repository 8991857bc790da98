namespace Aura.Core.MVVM
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Runs its handler on the calling thread. Without a can-execute handler it is always
    /// enabled; WPF asks again whenever the command manager suggests a requery.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public virtual void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// A DelegateCommand whose handlers take the parameter as T.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommand
    {
        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
            : base(x => execute((T)x), canExecute == null ? (Func<object, bool>)null : x => canExecute((T)x))
        {
        }
    }
}

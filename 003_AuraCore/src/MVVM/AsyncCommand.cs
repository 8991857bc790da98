namespace Aura.Core.MVVM
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    /// <summary>
    /// Runs its handler on a pool thread, so a long device exchange does not block the window;
    /// the handler marshals to the dispatcher itself where it touches the view. An exception of
    /// the handler goes to the error handler when one is given.
    /// </summary>
    public class AsyncCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        private readonly Action<Exception> _onError;

        public AsyncCommand(Action<object> execute, Func<object, bool> canExecute = null, Action<Exception> onError = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
            _onError = onError;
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

        public void Execute(object parameter)
        {
            Task.Run(() => ExecuteSync(parameter));
        }

        /// <summary>
        /// Runs the handler on the calling thread and returns when it has finished.
        /// </summary>
        public void ExecuteSync(object parameter)
        {
            try
            {
                _execute(parameter);
            }
            catch (Exception ex) when (_onError != null)
            {
                _onError(ex);
            }
        }
    }
}

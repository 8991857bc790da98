namespace Aura.Core.MVVM
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs its handler on a pool thread, so a long device exchange does not block the window;
    /// the handler marshals to the dispatcher itself where it touches the view. An exception of
    /// the handler goes to the error handler when one is given.
    /// </summary>
    public class AsyncCommand : DelegateCommand
    {
        private readonly Action<Exception> _onError;

        public AsyncCommand(Action<object> execute, Func<object, bool> canExecute = null, Action<Exception> onError = null)
            : base(execute, canExecute)
        {
            _onError = onError;
        }

        public override void Execute(object parameter)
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
                base.Execute(parameter);
            }
            catch (Exception ex) when (_onError != null)
            {
                _onError(ex);
            }
        }
    }
}

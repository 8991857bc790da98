/*
 * Runs a subclass's OnExecute on a thread-pool thread through delegate BeginInvoke, then runs
 * OnFinished in the completion callback on that pool thread, not on the caller's thread.
 * Notification and log services are resolved from the global ServiceLocator in the constructor.
 * The locator must therefore be configured before any task is created.
 */
namespace Aura.Core.Common
{
    using System;

    using CommonServiceLocator;

    public abstract class ProgressTask
    {
        protected abstract void OnExecute();

        protected abstract void OnFinished();

        public Aura.Core.Services.INotificationService NotificationService { get; }

        public Aura.Core.Common.Interfaces.ILogService LogService { get; }

        protected ProgressTask()
        {
            NotificationService = ServiceLocator.Current.GetInstance<Aura.Core.Services.INotificationService>();
            LogService = ServiceLocator.Current.GetInstance<Aura.Core.Common.Interfaces.ILogService>();
        }

        public void Execute()
        {
            var executeMethod = new Action(OnExecute);
            // Execute returns at once. The delegate travels as the async state so ExecuteFinished
            // can recover it and call EndInvoke.
            executeMethod.BeginInvoke(ExecuteFinished, executeMethod);
        }

        /// <summary>
        /// EndInvoke rethrows any OnExecute exception; it is logged and OnFinished still runs.
        /// Anything thrown by OnFinished is logged and not rethrown.
        /// </summary>
        private void ExecuteFinished(IAsyncResult ar)
        {
            try
            {
                var executedMethod = (Action) ar.AsyncState;
                executedMethod.EndInvoke(ar);
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }

            try
            {
                OnFinished();
            }
            catch (Exception ex)
            {
                LogService.WriteErrorLog(ex);
            }
        }
    }
}

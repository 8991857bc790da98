/*
 * Checks the two command types of Aura.Core.MVVM. DelegateCommand passes the Execute argument to
 * its handler and answers CanExecute from its rule, which it reads again on each call.
 * AsyncCommand runs its handler on a thread other than the caller's through Execute, and through
 * ExecuteSync it passes a thrown exception to its error handler.
 */
using System;
using System.Threading;
using Aura.Core.MVVM;
using Xunit;

namespace Aura.Tests
{
    public class CommandTests
    {
        [Fact]
        public void DelegateCommandRunsItsHandlerOnlyWhenItsRuleAllows()
        {
            object received = null;
            var busy = true;
            // The rule closes over the local busy, so changing busy between the two CanExecute
            // calls changes the answer without building a new command.
            var command = new DelegateCommand(x => received = x, x => !busy);

            Assert.False(command.CanExecute(null));
            busy = false;
            Assert.True(command.CanExecute(null));
            command.Execute("52");
            Assert.Equal("52", received);
        }

        [Fact]
        public void AsyncCommandRunsOffTheCallingThreadAndHandsErrorsToItsHandler()
        {
            var caller = Thread.CurrentThread.ManagedThreadId;
            var ran = new ManualResetEventSlim();
            var handlerThread = 0;
            new AsyncCommand(x => { handlerThread = Thread.CurrentThread.ManagedThreadId; ran.Set(); }).Execute(null);
            // Waits at most five seconds for the handler, so a handler that never runs fails the
            // test instead of hanging it.
            Assert.True(ran.Wait(5000));
            Assert.NotEqual(caller, handlerThread);

            Exception handled = null;
            var failing = new AsyncCommand(x => throw new InvalidOperationException("write failed"), null, ex => handled = ex);
            // handled is read as soon as ExecuteSync returns, so the test requires the error
            // handler to have run by then.
            failing.ExecuteSync(null);
            Assert.Equal("write failed", handled.Message);
        }
    }
}

/*
 * Checks that an item added on a worker thread raises CollectionChanged on the thread of the
 * listener's dispatcher. One thread creates the listener, subscribes it and runs its dispatcher
 * loop, while the test thread waits for the loop, adds from a worker and compares thread ids.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;
using Aura.Core.Models;
using Xunit;

namespace Aura.Tests
{
    public class CollectionTests
    {
        /// <summary>
        /// Listens the way a bound view does: it belongs to the thread of its dispatcher.
        /// </summary>
        private class DispatcherListener : DispatcherObject
        {
            /// <summary>
            /// The managed id of the thread the change event ran on; stays 0 until a change
            /// arrives.
            /// </summary>
            public int ThreadId;

            public void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                ThreadId = Thread.CurrentThread.ManagedThreadId;
            }
        }

        [Fact]
        public void ThreadSafeCollectionRaisesAWorkerThreadsChangeOnTheListenersDispatcher()
        {
            var collection = new ThreadSafeObservableCollection<int>();
            DispatcherListener listener = null;
            var ready = new ManualResetEventSlim();
            var uiThread = new Thread(() =>
            {
                listener = new DispatcherListener();
                collection.CollectionChanged += listener.OnChanged;
                // Set from the running loop: Mono's dispatcher takes calls from other threads only then.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Send, new System.Action(ready.Set));
                Dispatcher.Run();
            });
            uiThread.Start();
            // Without this wait the worker could add before the listener subscribes or its loop
            // runs.
            ready.Wait();

            var worker = new Thread(() => collection.Add(5));
            worker.Start();
            worker.Join();

            Assert.Equal(uiThread.ManagedThreadId, listener.ThreadId);
            Assert.Equal(new[] { 5 }, collection);
            // Ends Dispatcher.Run, so the listener's thread can finish.
            listener.Dispatcher.InvokeShutdown();
        }
    }
}

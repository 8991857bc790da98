using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;

namespace Aura.Core.Models
{
    /// <summary>
    /// An ObservableCollection that may be changed from worker threads: each change is raised on
    /// the thread of the listener that owns a dispatcher (a bound view), the others on the caller's.
    /// </summary>
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handlers = CollectionChanged;
            if (handlers == null)
            {
                return;
            }

            using (BlockReentrancy())
            {
                foreach (NotifyCollectionChangedEventHandler handler in handlers.GetInvocationList())
                {
                    var dispatcherObject = handler.Target as DispatcherObject;
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        // Waits for the listener as Dispatcher.Invoke would, so the next change
                        // cannot overtake this one.
                        using (var done = new ManualResetEventSlim())
                        {
                            dispatcherObject.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
                            {
                                try
                                {
                                    handler(this, e);
                                }
                                finally
                                {
                                    done.Set();
                                }
                            }));
                            done.Wait();
                        }
                    }
                    else
                    {
                        handler(this, e);
                    }
                }
            }
        }
    }
}

// Stand-in for Prism 4 events: an aggregator that hands out one event object per type, and events
// that deliver a payload to their subscribers, on the publishing thread or on the UI thread.
namespace Microsoft.Practices.Prism.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

    /// <summary>
    /// Prism also has BackgroundThread, which this stub leaves out.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly Dispatcher _uiDispatcher = Dispatcher.CurrentDispatcher;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    _events[typeof(TEventType)] = existing = new TEventType { UIDispatcher = _uiDispatcher };
                }

                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        internal Dispatcher UIDispatcher { get; set; }
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// This stub's Subscribe returns nothing, whereas Prism's Subscribe returns a
        /// SubscriptionToken.
        /// </summary>
        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// The subscriber is held strongly: every caller asks to keep it alive.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(action, threadOption));
            }
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(x => x.Action == action);
            }
        }

        public void Publish(TPayload payload)
        {
            List<Subscription> current;
            lock (_subscriptions)
            {
                current = _subscriptions.ToList();
            }

            foreach (var subscription in current)
            {
                var action = subscription.Action;
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        // This stub calls a UI-thread subscriber inline when already on the UI
                        // thread or when there is no dispatcher, whereas Prism always queues it
                        // with Dispatcher.BeginInvoke.
                        if (UIDispatcher == null || UIDispatcher.CheckAccess())
                        {
                            action(payload);
                        }
                        else
                        {
                            UIDispatcher.BeginInvoke(action, payload);
                        }

                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private class Subscription
        {
            public Subscription(Action<TPayload> action, ThreadOption threadOption)
            {
                Action = action;
                ThreadOption = threadOption;
            }

            public Action<TPayload> Action { get; }

            public ThreadOption ThreadOption { get; }
        }
    }
}

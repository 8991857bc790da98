// Stand-in for Prism 4 events: an aggregator that hands out one event object per type, and events
// that deliver a payload to their subscribers, on the publishing thread or on the UI thread.
namespace Microsoft.Practices.Prism.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Threading;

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

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Without keepSubscriberReferenceAlive the subscriber is held weakly, as in Prism, so a
        /// view model that is gone stops receiving.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(action, threadOption, keepSubscriberReferenceAlive));
            }
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(x => x.Matches(action));
            }
        }

        public void Publish(TPayload payload)
        {
            List<Subscription> current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(x => !x.IsAlive);
                current = _subscriptions.ToList();
            }

            foreach (var subscription in current)
            {
                var action = subscription.GetAction();
                if (action == null)
                {
                    continue;
                }

                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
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
            private readonly Action<TPayload> _strongAction;
            private readonly WeakReference _target;
            private readonly System.Reflection.MethodInfo _method;

            public Subscription(Action<TPayload> action, ThreadOption threadOption, bool keepAlive)
            {
                ThreadOption = threadOption;
                if (keepAlive || action.Target == null)
                {
                    _strongAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                }
            }

            public ThreadOption ThreadOption { get; }

            public bool IsAlive => _strongAction != null || _target.IsAlive;

            public Action<TPayload> GetAction()
            {
                if (_strongAction != null)
                {
                    return _strongAction;
                }

                var target = _target.Target;
                return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, _method);
            }

            public bool Matches(Action<TPayload> action)
            {
                return _strongAction != null
                    ? _strongAction == action
                    : ReferenceEquals(_target.Target, action.Target) && _method == action.Method;
            }
        }
    }
}

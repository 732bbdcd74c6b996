// Stand-in for Prism written for this project: the subscription list shared by the events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>
    /// Base of all events: keeps the subscriptions and calls them on the thread each one asked for.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Where UIThread subscribers are called; null calls them directly.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Adds a subscription. A weak one holds its delegate's target by a WeakReference and ends when that target is collected.
        /// </summary>
        protected SubscriptionToken InternalSubscribe(Delegate action, Action<Delegate, object> invoke, ThreadOption threadOption,
            bool keepSubscriberReferenceAlive, Func<object, bool> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(token, action, invoke, threadOption, keepSubscriberReferenceAlive, filter));
            }
            return token;
        }

        /// <summary>
        /// Calls every live subscriber whose filter accepts the payload; dead weak subscriptions are dropped.
        /// </summary>
        protected void InternalPublish(object payload)
        {
            var calls = new List<KeyValuePair<Subscription, Delegate>>();
            lock (_subscriptions)
            {
                for (var i = 0; i < _subscriptions.Count; i++)
                {
                    var action = _subscriptions[i].GetAction();
                    if (action == null)
                    {
                        _subscriptions.RemoveAt(i--);
                    }
                    else
                    {
                        calls.Add(new KeyValuePair<Subscription, Delegate>(_subscriptions[i], action));
                    }
                }
            }
            foreach (var call in calls)
            {
                var subscription = call.Key;
                var action = call.Value;
                if (subscription.Filter != null && !subscription.Filter(payload))
                {
                    continue;
                }
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => subscription.Invoke(action, payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => subscription.Invoke(action, payload));
                        break;
                    default:
                        subscription.Invoke(action, payload);
                        break;
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(SubscriptionToken token, Delegate action, Action<Delegate, object> invoke, ThreadOption threadOption,
                bool keepAlive, Func<object, bool> filter)
            {
                Token = token;
                Invoke = invoke;
                ThreadOption = threadOption;
                Filter = filter;
                if (keepAlive || action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; }
            public Action<Delegate, object> Invoke { get; }
            public ThreadOption ThreadOption { get; }
            public Func<object, bool> Filter { get; }

            /// <summary>
            /// The delegate to call, or null once a weakly held target has been collected.
            /// </summary>
            public Delegate GetAction()
            {
                if (_strong != null)
                {
                    return _strong;
                }
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}

// Stand-in for Prism written for this project: events with and without a payload.
using System;

namespace Prism.Events
{
    /// <summary>
    /// An event without payload. Subscriptions are weak unless keepSubscriberReferenceAlive is true.
    /// </summary>
    public class PubSubEvent : EventBase
    {
        private static readonly Action<Delegate, object> Call = (action, payload) => ((Action)action)();

        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => InternalSubscribe(action, Call, threadOption, keepSubscriberReferenceAlive, null);

        public virtual void Publish() => InternalPublish(null);
    }

    /// <summary>
    /// An event carrying a payload of type <typeparamref name="TPayload"/>. Subscriptions are weak unless keepSubscriberReferenceAlive is true.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private static readonly Action<Delegate, object> Call = (action, payload) => ((Action<TPayload>)action)((TPayload)payload);

        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => InternalSubscribe(action, Call, threadOption, keepSubscriberReferenceAlive,
                filter == null ? (Func<object, bool>)null : payload => filter((TPayload)payload));

        public virtual void Publish(TPayload payload) => InternalPublish(payload);
    }
}

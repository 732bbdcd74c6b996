// Stand-in for Prism written for this project: the event aggregator.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Holds one event object per event type; UIThread subscribers are called through the SynchronizationContext current when this aggregator was created.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var found))
                {
                    found = new TEventType { SynchronizationContext = _synchronizationContext };
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }
}

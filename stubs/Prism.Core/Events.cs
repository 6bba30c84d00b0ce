// Stand-in for the Prism.Events part of Prism.Core (not served here): only the members GenericNet calls.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public abstract class PubSubEvent<TPayload>
    {
    }

    public class EventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            lock (events)
            {
                object existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}

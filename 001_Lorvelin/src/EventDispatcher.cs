/*
 * Queues named events, each with a value, and delivers them in one batch per OnTick to per-name
 * multicast delegates. Registration and removal use delegate + and -, so a callback added twice
 * runs twice.
 */
global using MemoryDispatcher;
using System.Collections.Generic;

namespace MemoryDispatcher
{
    /// <summary>
    /// Events dispatched during a frame reach their listeners at the next OnTick (GameManager.Update).
    /// </summary>
    public class EventDispatcher
    {
        public delegate void EventCallback(EventBase e);

        public static EventDispatcher Instance { get; } = new EventDispatcher();

        private readonly Dictionary<string, EventCallback> listeners = new Dictionary<string, EventCallback>();
        private List<EventBase> pending = new List<EventBase>();

        public void RegistEventListener(string eventName, EventCallback callback)
        {
            EventCallback current;
            listeners.TryGetValue(eventName, out current);
            listeners[eventName] = current + callback;
        }

        public void RemoveEventListener(string eventName, EventCallback callback)
        {
            EventCallback current;
            if (listeners.TryGetValue(eventName, out current))
                listeners[eventName] = current - callback;
        }

        public void DispatchEvent(string eventName, object value)
        {
            pending.Add(new EventBase(eventName, value));
        }

        public void OnTick()
        {
            // The queue is swapped before delivery, so events dispatched by a callback wait for
            // the next OnTick. An event whose name has no listener is dropped.
            List<EventBase> events = pending;
            pending = new List<EventBase>();
            foreach (EventBase e in events)
            {
                EventCallback callback;
                if (listeners.TryGetValue(e.eventName, out callback) && callback != null)
                    callback(e);
            }
        }
    }
}

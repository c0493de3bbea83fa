/*
 * Named event with untyped payload; defaults to runtime type's full name.
 */
using UnityEngine;

public class EventBase
{
    public object eventValue;
    public string eventName;

    public EventBase() { eventName = this.GetType().FullName; }
    public EventBase(string _eventName, object ev)
    {
        eventValue = ev;
        eventName = _eventName;
    }
}

/*
 * An event type with no fields of its own, built on EventBase.
 */
using UnityEngine;
using Lorvelin.Net;
using UnityEngine.UI;

public class PVPResultEvent : EventBase
{
    public PVPResultEvent()
    {
    }
}

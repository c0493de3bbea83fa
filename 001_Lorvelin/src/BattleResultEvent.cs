/*
 * Event type that adds a reward ID to the base event.
 */
using UnityEngine;

public class BattleResultEvent : EventBase
{
    public const string eventName = "BattleResultEvent";
    public int rewardID;
}

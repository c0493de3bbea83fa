/*
 * Tracks one goal's target and progress; isAchieved becomes true once currentCount reaches
 * goalCount, for example 5 of 5.
 */
using UnityEngine;

public class GoalData : Object
{
    public int goalCount;
    public int currentCount;
    public Vector3 pos;
    
    public string name;

    public float generatePercent;
    public int combType;

    public bool isAchieved
    {
        get
        {
            return (currentCount < this.goalCount) ? false : true;
        }
    }

    public string icon {get;set;}
}

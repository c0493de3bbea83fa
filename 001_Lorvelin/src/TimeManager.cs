using UnityEngine;

/// <summary>
/// Server time: set from the server's reply (initPlayer) and running on with the engine clock.
/// </summary>
public class TimeManager
{
    public static readonly TimeManager instance = new TimeManager();

    private long serverStamp;
    private float setAt;

    public long serverStampMilliseconds
    {
        get { return serverStamp + (long)((Time.realtimeSinceStartup - setAt) * 1000f); }
        set { serverStamp = value; setAt = Time.realtimeSinceStartup; }
    }
}

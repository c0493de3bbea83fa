// Stand-in for the OneSignal push SDK: no push service. The device's push id is made once and kept on the device (PlayerPrefs);
// a notification posted to another player's push id is kept in OneSignal.posted and written to the log, never sent.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    const string PushIdKey = "PushNotificationUserId";
    public static readonly List<KeyValuePair<string, string>> posted = new List<KeyValuePair<string, string>>();

    // Answers the device's push id and push token (none without a push service).
    public static void IdsAvailable(Action<string, string> onIds)
    {
        string id = PlayerPrefs.GetString(PushIdKey);
        if (string.IsNullOrEmpty(id)) PlayerPrefs.SetString(PushIdKey, id = Guid.NewGuid().ToString("N"));
        onIds(id, null);
    }

    public static void PostNotification(string playerId, string message)
    {
        posted.Add(new KeyValuePair<string, string>(playerId, message));
        Debug.Log(string.Format("[Push] to {0}: {1}", playerId, message));
    }
}

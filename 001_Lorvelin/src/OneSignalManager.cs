using System;
using UnityEngine;

/// <summary>
/// Push notifications. Stand-in for the outside push service: the device's push id is made and
/// kept here, and a notification to another player is written to the log, never sent.
/// </summary>
public class OneSignalManager : MonoSingleton<OneSignalManager>
{
    private const string PushIdKey = "PushNotificationUserId";
    private string userId;

    public void Initialize()
    {
        userId = PlayerPrefs.GetString(PushIdKey);
        if (string.IsNullOrEmpty(userId))
        {
            userId = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(PushIdKey, userId);
        }
    }

    /// <summary>
    /// Answers the push user id and push token (none here).
    /// </summary>
    public void GetUserID(Action<string, string> onIds)
    {
        onIds(userId, null);
    }

    public void PostStartChallengeNotification(string playerId, string senderName)
    {
        Post(playerId, senderName + " has challenged you to a duel!");
    }

    public void PostFinishChallengeNotification(string playerId, string senderName)
    {
        Post(playerId, senderName + " has answered your challenge!");
    }

    private void Post(string playerId, string message)
    {
        Debug.Log(string.Format("[Push] to {0}: {1}", playerId, message));
    }
}

using System;
using UnityEngine;

/// <summary>
/// Push notifications through the OneSignal service: the device's push id, and the duel notifications
/// posted to another player.
/// </summary>
public class OneSignalManager : MonoSingleton<OneSignalManager>
{
    private string userId, pushToken;

    public void Initialize()
    {
        OneSignal.IdsAvailable((id, token) => { userId = id; pushToken = token; });
    }

    /// <summary>
    /// Answers the push user id and push token.
    /// </summary>
    public void GetUserID(Action<string, string> onIds)
    {
        onIds(userId, pushToken);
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
        OneSignal.PostNotification(playerId, message);
    }
}

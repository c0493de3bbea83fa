/*
 * Wraps local notification scheduling and cancelling in a singleton that ignores both requests
 * until Initialize has run once. A static hook that runs before the first scene loads reads the
 * singleton's instance property, so the manager is reached before any scene code asks for it.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Networking;


public class LocalNotificationManager : MonoSingleton<LocalNotificationManager>
{
    bool _initialized = false;

    private void Awake()
    {
        Debugger.Log("LocalNotificationManager Awake");
    }

    public void Initialize()
    {
        // Later calls return here, so the initialized log line and flag are set only once.
        if (_initialized)
            return;

        Debugger.Log($"<color=yellow>LocalNotificationManager Initialize</color>");

        _initialized = true;
    }

    private void Start()
    {
        Debugger.Log("LocalNotificationManager Start");
    }

    public void PushNotification(int id, string title, string message, long delay)
    {
        Debugger.Log($"<color=yellow>LocalNotificationManager PushNotification. Init: {_initialized}</color>");
        // Before Initialize, the request is only logged and nothing is scheduled.
        if (!_initialized)
            return;

        Debugger.Log($"Push Notification {id}, {title}, {message}, delay={delay}");
        // The notification uses a white colour, cancels itself when tapped, plays a custom sound,
        // shows even while the app is in the foreground, and uses the small icon named here.
        LocalNotification.SendNotification(id, delay, title, message, Color.white, autoCancel:true, 
            useCustomSound:true, showNotificationOnForeground:true, smallIconName:"notify_icon_big");
    }

    public void CancelNotification(int id)
    {
        Debugger.Log($"<color=yellow>LocalNotificationManager CancelNotification. Init: {_initialized}</color>");
        if (!_initialized)
            return;

        Debugger.Log($"Cancel Notification {id}");
        LocalNotification.CancelNotification(id);
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnInitialize()
    {
        // The value is never used; reading the property is what matters here.
        var test = LocalNotificationManager.instance;
    }
}

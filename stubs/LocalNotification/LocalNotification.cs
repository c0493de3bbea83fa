// Stand-in for the Android local-notifications plugin: no OS notifications; scheduled ones stay in LocalNotification.scheduled until cancelled.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotification
{
    public class Scheduled
    {
        public int id;
        public long delay;
        public string title, message;
    }

    public static readonly Dictionary<int, Scheduled> scheduled = new Dictionary<int, Scheduled>();

    /// <summary>
    /// Colour, sound, auto-cancel, foreground and icon arguments are ignored here, unlike the real
    /// plugin.
    /// </summary>
    public static void SendNotification(int id, long delay, string title, string message, Color bgColor, bool autoCancel = true,
        bool useCustomSound = false, bool showNotificationOnForeground = false, string smallIconName = null)
    {
        scheduled[id] = new Scheduled { id = id, delay = delay, title = title, message = message };
    }

    public static void CancelNotification(int id) => scheduled.Remove(id);
}

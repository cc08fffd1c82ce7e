// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications): nothing reaches Android;
// scheduled notifications are kept in NotificationManager.Scheduled (a new one with the same Id replaces
// the old, cancel removes). The app is never opened from a notification. NotificationIcon and
// NotificationCallback are defined in src (Notification.cs, NotificationCallback.cs), which this project
// cannot reference: SmallIcon is held as System.Enum and GetNotificationCallback is typed dynamic.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title, Message, Ticker;
        public bool Sound, Vibrate, Light;
        public Enum SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public string CallbackData;
    }

    public static class NotificationManager
    {
        /// <summary>The notifications scheduled and not cancelled, in the order sent.</summary>
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

        public static int SendCustom(NotificationParams notificationParams)
        {
            Scheduled.RemoveAll(n => n.Id == notificationParams.Id);
            Scheduled.Add(notificationParams);
            return notificationParams.Id;
        }

        public static void CancelAll() => Scheduled.Clear();

        public static dynamic GetNotificationCallback() => null;
    }
}

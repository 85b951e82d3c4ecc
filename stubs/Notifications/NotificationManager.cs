// Stand-in for Simple Android Notifications (Assets.SimpleAndroidNotifications). Not the real
// plugin: nothing is shown; scheduled notifications are kept in a list and written to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound = true;
        public bool Vibrate = true;
        public bool Light = true;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
    }

    public static class NotificationManager
    {
        static List<NotificationParams> scheduled = new List<NotificationParams>();

        // The notifications scheduled and not cancelled since the run began.
        public static IReadOnlyList<NotificationParams> Scheduled { get { return scheduled.AsReadOnly(); } }

        public static int SendCustom(NotificationParams notificationParams)
        {
            scheduled.Add(notificationParams);
            Debug.Log("Notification scheduled in " + notificationParams.Delay.TotalSeconds.ToString(CultureInfo.InvariantCulture) +
                " s: \"" + notificationParams.Title + "\" \"" + notificationParams.Message + "\"");
            return notificationParams.Id;
        }

        public static void CancelAll()
        {
            int count = scheduled.Count;
            scheduled.Clear();
            Debug.Log("Notifications cancelled (" + count + ")");
        }
    }
}

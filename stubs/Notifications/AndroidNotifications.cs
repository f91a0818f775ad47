// Stand-in for Unity's Mobile Notifications package for Android (Unity.Notifications.Android):
// only what LocalNotification calls. Notifications are scheduled and cancelled in a list, and each
// step is printed, a scheduled one with its message and when it would fire; one sent to a channel
// that is not registered is dropped.
using System;
using System.Collections.Generic;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None,
        Low,
        Default,
        High
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    public static class AndroidNotificationCenter
    {
        static readonly List<AndroidNotification> scheduled = new List<AndroidNotification>();
        static readonly HashSet<string> channels = new HashSet<string>();

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            channels.Add(channel.Id);
            Console.Out.WriteLine("[Notification] channel " + channel.Id + " (" + channel.Name + ") registered");
        }

        public static void CancelAllScheduledNotifications()
        {
            Console.Out.WriteLine("[Notification] " + scheduled.Count + " scheduled cancelled");
            scheduled.Clear();
        }

        /// <summary>Returns the notification's id, as the package does; as on Android, one sent to a
        /// channel that is not registered is dropped.</summary>
        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            if (!channels.Contains(channelId))
            {
                Console.Out.WriteLine("[Notification] dropped: channel " + channelId + " is not registered");
                return -1;
            }
            scheduled.Add(notification);
            Console.Out.WriteLine(string.Format("[Notification] {0} \"{1}\": \"{2}\" at {3:yyyy-MM-dd HH:mm:ss} (in {4:0} s)",
                channelId, notification.Title, notification.Text, notification.FireTime, (notification.FireTime - DateTime.Now).TotalSeconds));
            return scheduled.Count;
        }
    }
}

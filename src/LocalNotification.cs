using UnityEngine;
using Unity.Notifications.Android;

/// <summary>
/// Exposes static entry points only, so callers need no instance in the scene.
/// </summary>
public class LocalNotification : MonoBehaviour {

    const string CHANNEL_ID = "rewards";

	public static void Init()
	{
        AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel()
        {
            Id = CHANNEL_ID,
            Name = "Rewards",
            Importance = Importance.Default,
            Description = "Daily reward reminders",
        });
	}

    /// <summary>
    /// Only one reminder is pending at a time: what was scheduled before is cancelled. The channel
    /// is registered first, since Android drops a notification sent to an unregistered channel.
    /// </summary>
    public static void SetUpNotifications(string msg, int seconds)
    {
        Init();
        AndroidNotificationCenter.CancelAllScheduledNotifications();
        AndroidNotification notification = new AndroidNotification();
        notification.Title = "Daily reward";
        notification.Text = msg;
        notification.FireTime = System.DateTime.Now.AddSeconds(seconds);
        AndroidNotificationCenter.SendNotification(notification, CHANNEL_ID);
    }
}

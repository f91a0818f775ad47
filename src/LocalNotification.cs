using UnityEngine;

/// <summary>
/// Exposes static entry points only, so callers need no instance in the scene.
/// </summary>
public class LocalNotification : MonoBehaviour {

	public static void Init()
	{
	
	}

    public static void SetUpNotifications(string msg, int seconds)
    {
    }
}

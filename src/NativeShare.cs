/*
 * Opens the Android share sheet through JNI: Share builds an ACTION_SEND intent carrying a PNG
 * file URI and the text, wraps it in a chooser titled with subject, and starts it from Unity's
 * current activity. Instance is set in Awake, so it can be used only after this component has
 * awoken.
 */
using UnityEngine;

public class NativeShare : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        Instance = this;
	}

    public static NativeShare Instance { get; private set; }
	
    public void ShareScreenshotWithText(string text,string screenShotPath)
    {
        Share(text, screenShotPath, string.Empty);
    }

    public void Share(string shareText, string imagePath,string url,string subject="")
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
        currentActivity.Call("startActivity", chooser);
    }
}

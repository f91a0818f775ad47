/*
 * Every static method returns an empty string or false, and Start calls HelloWorldString without
 * using its result.
 */
using UnityEngine;

public class iOSBridge : MonoBehaviour 
{    
    void Start ()
    {
        HelloWorldString();
    }

    public static string GetLanguage()
	{
        string lang = string.Empty;
        return lang;
    }

	public static bool CheckBundle(string bundleID)
	{
        return false;
    }

    public static string HelloWorldString()
    {
        string lang = string.Empty;
        return lang;
    }
}

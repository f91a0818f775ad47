// Stand-in for the AppLovin SDK's Unity plugin (an outside SDK, not in this repo). Loads fill
// unless a test sets AppLovin.fill = false; a shown ad opens and closes at once. As the real
// plugin does, every event is sent by name to the listener object given to SetUnityAdListener:
// SendMessage("onAppLovinEventReceived", "LOADEDINTER" / "LOADINTERFAILED" / "DISPLAYEDINTER" /
// "HIDDENINTER" / "LOADEDREWARDED" / "LOADREWARDEDFAILED" / "DISPLAYEDREWARDED" /
// "REWARDAPPROVEDINFO" / "HIDDENREWARDED").
using UnityEngine;

public static class AppLovin
{
    /// <summary>Test switch: when false, loads do not fill (the fail event is sent instead).</summary>
    public static bool fill = true;

    static bool s_initialized;
    static string s_listener;
    static bool s_interstitialLoaded;
    static bool s_rewardedLoaded;

    public static void SetSdkKey(string sdkKey)
    {
    }

    public static void InitializeSdk()
    {
        s_initialized = true;
    }

    public static void SetUnityAdListener(string gameObjectToNotify)
    {
        s_listener = gameObjectToNotify;
    }

    public static void PreloadInterstitial()
    {
        s_interstitialLoaded = s_initialized && fill;
        if (!fill)
            System.Console.Out.WriteLine("[Ad] AppLovin interstitial not filled");
        Send(s_interstitialLoaded ? "LOADEDINTER" : "LOADINTERFAILED");
    }

    public static bool HasPreloadedInterstitial()
    {
        return s_interstitialLoaded;
    }

    public static void ShowInterstitial(string placement)
    {
        if (!s_interstitialLoaded)
            return;
        s_interstitialLoaded = false;
        System.Console.Out.WriteLine("[Ad] AppLovin interstitial shown (" + placement + ")");
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    public static void LoadRewardedInterstitial()
    {
        s_rewardedLoaded = s_initialized && fill;
        if (!fill)
            System.Console.Out.WriteLine("[Ad] AppLovin rewarded video not filled");
        Send(s_rewardedLoaded ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static bool IsIncentInterstitialReady()
    {
        return s_rewardedLoaded;
    }

    /// <summary>The video is watched to the end, so the reward is approved before it hides.</summary>
    public static void ShowRewardedInterstitial(string placement)
    {
        if (!s_rewardedLoaded)
            return;
        s_rewardedLoaded = false;
        System.Console.Out.WriteLine("[Ad] AppLovin rewarded video shown (" + placement + ")");
        Send("DISPLAYEDREWARDED");
        Send("REWARDAPPROVEDINFO");
        Send("HIDDENREWARDED");
    }

    static void Send(string ev)
    {
        if (s_listener == null)
            return;
        GameObject listener = GameObject.Find(s_listener);
        if (listener != null)
            listener.SendMessage("onAppLovinEventReceived", ev);
    }
}

/*
 * Wraps the AppLovin SDK as one ad network in the priority chain that AdsService walks, and keeps
 * a single persistent instance. A show request succeeds only when an ad is already loaded.
 * Otherwise the controller raises the process event so AdsService tries the next network. SDK
 * events arrive as strings in onAppLovinEventReceived, which pauses and resumes audio, reloads ads
 * after they close, and reports a rewarded ad as complete only once the reward was approved.
 */
using System;
using UnityEngine;

public class ApplovinController : BaseController
{
    public static ApplovinController SharedInstance()
    {
        return adsController;
    }

    void Awake()
    {
        if (adsController == null)
        {
            adsController = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (adsController != this)
        {
            Destroy(gameObject);
            return;
        }

        Init();

    }



    private static ApplovinController adsController;
    public string appLovinKey;

    private bool rewarded;

    /// <summary>
    /// One interstitial and one rewarded ad are preloaded right after initializing, so the first
    /// request can fill.
    /// </summary>
    void Init()
    {
        
        AppLovin.SetSdkKey(appLovinKey);

        AppLovin.InitializeSdk();

        AppLovin.SetUnityAdListener("Applovin");
        AppLovin.PreloadInterstitial();
        AppLovin.LoadRewardedInterstitial();
        Debug.Log("init called!!");
    }

   

    public override void CacheRewardVideo(string location)
    {
        base.CacheRewardVideo(location);

        AppLovin.LoadRewardedInterstitial();
    }



    public override void CacheStaticInterstitial(string location)
    {
        base.CacheStaticInterstitial(location);

        AppLovin.PreloadInterstitial();
    }



    public override void CacheVideo(string location)
    {
        base.CacheVideo(location);


    }

    public override bool PlayVideo(string location)
    {
        return base.PlayVideo(location);
        
    }



    public override bool ShowStaticInterstitial(string location)
    {
        return base.ShowStaticInterstitial(location);

        
    }

    

    /// <summary>
    /// The two if-chains are independent, so one event string is tested against both. The location
    /// used here is the one stored by the last PlayVideoWithBackup call.
    /// </summary>
    void onAppLovinEventReceived(String ev)
    {
        if (ev.Contains("DISPLAYEDINTER"))
        {
            AdsService.SharedInstance().PauseAudio();
        }
        else if (ev.Contains("HIDDENINTER"))
        {
            AdsService.SharedInstance().ResumeAudio();
            AppLovin.PreloadInterstitial();
        }


        if (ev.Contains("REWARDAPPROVEDINFO"))
        {
            rewarded = true;
        }
        else if(ev.Contains("HIDDENREWARDED"))
        {
            AdsService.SharedInstance().ResumeAudio();
            AppLovin.LoadRewardedInterstitial();
            // Closing a rewarded ad without an approval event gives no completion callback, so no
            // reward is paid.
            if (rewarded)
            {
                CallOnAdComplete(location);
                rewarded = false;
            }
            
        }
    }

    public override bool ShowStaticInterstitialWithBackup(string location)
    {
        if (!AppLovin.HasPreloadedInterstitial())
        {
            
            CallOnProcessStaticQueue(location);
            return false;
        }

        AppLovin.ShowInterstitial(location);
        CallOnClearStaticQueue(location);
        return true;
    }

    /// <summary>
    /// Shows the rewarded interstitial whatever the value of incentivized. The location is stored
    /// first because completion arrives later through the event handler.
    /// </summary>
    public override bool PlayVideoWithBackup(string location, bool incentivized)
    {
        Debug.Log("PlayVideoWithBackup");
        rewarded = false;
        this.location = location;

        if (!AppLovin.IsIncentInterstitialReady())
        {
            
            CallOnProcessVideoQueue(location,incentivized);
            return false;
        }
        AdsService.SharedInstance().PauseAudio();
        AppLovin.ShowRewardedInterstitial(location);
        CallOnClearVideoQueue(location);
        return true;
    }


}

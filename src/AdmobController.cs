using System;
using UnityEngine;
using GoogleMobileAds.Api;

/// <summary>
/// AdMob network controller: a banner, interstitials and rewarded videos; one instance persists
/// across scenes, like AdsService.
/// </summary>
public class AdmobController : BaseController
{
    public static AdmobController SharedInstance()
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

    private static AdmobController adsController;
    public string appId;
    public string bannerId;
    public string interstitialId;
    public string rewardedVideoId;

    BannerView bannerView;
    InterstitialAd interstitial;
    RewardedAd rewardedAd;

    /// <summary>
    /// Set only by the reward event, so closing the video early gives no completion.
    /// </summary>
    private bool rewarded;

    void Init()
    {
        MobileAds.Initialize(appId);

        CacheStaticInterstitial(null);
        CacheRewardVideo(null);
    }

    /// <summary>
    /// Creates the banner at the first call; later calls move it and show it again.
    /// </summary>
    public void RepositionBanner(bool top)
    {
        AdPosition position = top ? AdPosition.Top : AdPosition.Bottom;
        if (bannerView == null)
        {
            bannerView = new BannerView(bannerId, AdSize.SmartBanner, position);
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }
        else
        {
            bannerView.SetPosition(position);
            bannerView.Show();
        }
    }

    public void HideBanner()
    {
        if (bannerView != null) bannerView.Hide();
    }

    public void DestroyBanner()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }
    }

    /// <summary>
    /// An interstitial shows once, so every load starts from a new one.
    /// </summary>
    public override void CacheStaticInterstitial(string location)
    {
        if (interstitial != null) interstitial.Destroy();
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdFailedToLoad += HandleAdFailedToLoad;
        interstitial.OnAdOpening += HandleAdOpening;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// A rewarded ad shows once too.
    /// </summary>
    public override void CacheRewardVideo(string location)
    {
        rewardedAd = new RewardedAd(rewardedVideoId);
        rewardedAd.OnAdFailedToLoad += HandleRewardedAdFailedToLoad;
        rewardedAd.OnAdOpening += HandleAdOpening;
        rewardedAd.OnUserEarnedReward += HandleUserEarnedReward;
        rewardedAd.OnAdClosed += HandleRewardedAdClosed;
        rewardedAd.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// Plain videos are rewarded videos here too.
    /// </summary>
    public override void CacheVideo(string location)
    {
        CacheRewardVideo(location);
    }

    public override bool ShowStaticInterstitialWithBackup(string location)
    {
        // Nothing loaded: passes the request on to the next network.
        if (interstitial == null || !interstitial.IsLoaded())
        {
            CallOnProcessStaticQueue(location);
            return false;
        }
        this.location = location;
        interstitial.Show();
        CallOnClearStaticQueue(location);
        return true;
    }

    public override bool PlayVideoWithBackup(string location, bool incentivized)
    {
        rewarded = false;
        if (rewardedAd == null || !rewardedAd.IsLoaded())
        {
            CallOnProcessVideoQueue(location, incentivized);
            return false;
        }
        this.location = location;
        rewardedAd.Show();
        CallOnClearVideoQueue(location);
        return true;
    }

    void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("AdMob interstitial failed to load: " + args.Message);
    }

    void HandleRewardedAdFailedToLoad(object sender, AdErrorEventArgs args)
    {
        Debug.Log("AdMob rewarded ad failed to load: " + args.Message);
    }

    void HandleAdOpening(object sender, EventArgs args)
    {
        CallOnAdOpening(location);
    }

    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        CallOnAdComplete(location);
        CacheStaticInterstitial(location);
    }

    void HandleUserEarnedReward(object sender, Reward args)
    {
        rewarded = true;
    }

    /// <summary>
    /// Audio resumes on every close; completion is reported only after a reward, and the next
    /// video is loaded at once.
    /// </summary>
    void HandleRewardedAdClosed(object sender, EventArgs args)
    {
        AdsService.SharedInstance().ResumeAudio();
        if (rewarded)
        {
            rewarded = false;
            CallOnAdComplete(location);
        }
        CacheRewardVideo(location);
    }
}

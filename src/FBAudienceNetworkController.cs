/*
 * Shows Audience Network interstitials for the shared ads controller, keeping one ad object and a
 * flag that says whether it has finished loading. LoadInterstitial builds and requests a new ad,
 * its load callback sets the flag, and ShowInterstitial shows the ad only when the flag is set and
 * then clears it. When an ad closes, the next load starts, audio paused before showing resumes,
 * and completion is reported for the stored location. The backup variants fall back to the queue
 * callbacks when nothing is loaded.
 */
using AudienceNetwork;
using System.Collections;
using AudienceNetwork.Samples;
using UnityEngine;

public class FBAudienceNetworkController : BaseController {

    /// <summary>
    /// The instance that survives: Awake keeps the first one across scene loads and destroys the
    /// game objects of later copies.
    /// </summary>
    static FBAudienceNetworkController adsController;
    public bool interstitialAdsOnBootup;

    AudienceNetwork.InterstitialAd interstitialAd;

    private bool isLoaded;
    public string androidInterstitialId;
    public string iosInterstitialId;

    public static FBAudienceNetworkController SharedInstance()
    {
        return adsController;
    }

    void Awake()
	{
		StartCoroutine (LoadInterstitial());

		if (adsController == null) 
		{
			adsController = this;
			DontDestroyOnLoad (adsController);
		}
		else if (adsController != this) 
		{
				Destroy (this.gameObject);
			return;
		}
    }

    private void Start()
    {
    }

    private IEnumerator LoadInterstitial() {
        yield return null;
        // The ad this one replaces is released, and nothing counts as loaded until the new one is.
        if (this.interstitialAd != null) {
            this.interstitialAd.Dispose();
        }
        isLoaded = false;
        interstitialAd = new AudienceNetwork.InterstitialAd(androidInterstitialId);
        this.interstitialAd.Register(this.gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        this.interstitialAd.InterstitialAdDidLoad = delegate()
        {
            Debug.Log("Interstitial ad loaded.");
            // Only this callback sets isLoaded, so after a failed load show and backup calls treat
            // the ad as unavailable.
            isLoaded = true;
        };
        this.interstitialAd.InterstitialAdDidFailWithError = delegate(string error)
        {
            Debug.Log("Interstitial ad failed to load with error: " + error);
        };
        this.interstitialAd.InterstitialAdWillLogImpression = delegate()
        {
            Debug.Log("Interstitial ad logged impression.");
        };
        this.interstitialAd.InterstitialAdDidClick = delegate()
        {
            Debug.Log("Interstitial ad clicked.");
        };
        this.interstitialAd.InterstitialAdDidClose = delegate()
        {
            // The next ad starts loading, audio paused in ShowInterstitial resumes, and completion
            // is reported for the location stored by the last show call.
            StartCoroutine (LoadInterstitial());
            AdsService.SharedInstance ().ResumeAudio ();
            CallOnAdComplete (location.ToString());
        };

        this.interstitialAd.LoadAd();
    }

    private IEnumerator ShowInterstitial() {
        // Showing waits for the end of the frame; if the ad is not loaded by then, nothing
        // happens.
        yield return new WaitForEndOfFrame();

        if (isLoaded == true)
        {
            AdsService.SharedInstance ().PauseAudio ();
            interstitialAd.Show();
            // Clearing the flag lets a loaded ad be shown once; another becomes available only
            // after the close callback's reload finishes.
            isLoaded = false;
        }
    }

    void OnDestroy()
    {
        if (this.interstitialAd != null) {
            this.interstitialAd.Dispose();
        }
        Debug.Log("InterstitialAdTest was destroyed!");
    }

    /// <summary>
    /// This path reports success even when no ad is loaded.
    /// </summary>
    public override bool ShowStaticInterstitial ( string location ) {
        this.location = location;
        StartCoroutine(ShowInterstitial());
        return true;
    }

    public override bool ShowStaticInterstitialWithBackup ( string location )
    {
        // With nothing loaded, the location goes to the static queue callback and false is
        // returned; otherwise the ad is shown and the queue is cleared for that location.
        if (interstitialAd == null || isLoaded == false)
        {
            CallOnProcessStaticQueue(location);
            return false;
        }
        this.location = location;
        StartCoroutine (ShowInterstitial ());
        CallOnClearStaticQueue (location);
        return true;
    }

    public override void CacheStaticInterstitial (string location)
    {
        // Every cache call, whatever its location or kind, disposes the current ad and starts a
        // new load, so a ready ad is unavailable until the new one loads.
        StartCoroutine(LoadInterstitial());
    }

    public override void CacheRewardVideo (string location)
    {
        StartCoroutine(LoadInterstitial());
    }

    public override void CacheVideo (string location)
    {
        StartCoroutine(LoadInterstitial());
    }

    public override bool PlayVideoWithBackup ( string location, bool incentivized )
    {
        // Follows the static backup path but uses the video queue callbacks; the incentivized flag
        // is only passed on to the queue.
        if (interstitialAd == null || isLoaded == false)
        {
            CallOnProcessVideoQueue(location, incentivized);
            return false;
        }
        Debug.Log ("FAN playing");
        this.location = location;
        StartCoroutine(ShowInterstitial());
        CallOnClearVideoQueue(location);
        return true;
    }

}

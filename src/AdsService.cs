/*
 * Routes video and interstitial ad requests across several ad network controllers in a configured
 * priority order, and keeps a single persistent instance. A request builds a fresh failure list,
 * then dequeues the first controller. A controller that cannot fill calls back into
 * OnProcessVideoQueue or OnProcessStaticQueue so the next network is tried. A controller that
 * shows an ad calls the matching clear handler, which refills the queue and marks ads as running.
 * A coroutine then re-caches each failed network two seconds apart, and only then lowers the flag
 * that blocks overlapping requests; completion callbacks resume audio and pass rewards to the game
 * over or continue screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Analytics;
using UnityEngine.Networking;
using HandyUtilities;
using HandyUtilities.PoolSystem;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class AdsService : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first instance to wake. SharedInstance returns it, so it is
    /// null until that Awake has run.
    /// </summary>
    private static AdsService adsController;
    bool bootup=false;
    public static event Action<string> onVideoWatched;
    /// <summary>
    /// Set true when a controller reports it showed an ad, through a clear handler, and false when
    /// a queue runs dry or UnlockOnAdComplete runs. The request methods return this value as their
    /// answer.
    /// </summary>
    private bool adsRunning;
    /// <summary>
    /// Snapshot of adsRunning taken when the app is paused. SubSequentBootup reads it to skip the
    /// resume interstitial after returning from an ad.
    /// </summary>
    bool videoPlaying = false;
    public int intercount=0;
    public AdmobController admobController;
    public FBAudienceNetworkController fbAudienceNetworkController;   
	public ApplovinController applovinController;
	
    public static string EARN_COINS = "EARN_COINS";
    public static string CONTINUE_REWARD = "CONTINUE_REWARD";
    public static string COINS_REWARD = "COINS_REWARD";



    public bool PauseGameForAds { get; set; }

    /// <summary>
    /// Each flag is true from the first dequeue of a request until its post-process coroutine
    /// finishes re-caching. While it is set, new requests of the same kind return false at once.
    /// </summary>
    private bool processingStaticQueue = false;
    private bool processingVideoQueue = false;

    /// <summary>
    /// Order in which networks are tried. A network listed twice is queued twice, and enum values
    /// the populate switches do not match are skipped.
    /// </summary>
    public AdNetwork[] adNetworkPriorityVideo;
    public AdNetwork[] adNetworkPriorityStatic;

    public static AdsService SharedInstance()
    {
        return adsController;
    }

    void Awake()
    {
        // A later instance destroys itself, so the static reference and the event subscriptions
        // stay with the first one.
        if (adsController == null) {
            adsController = this;
			DontDestroyOnLoad (gameObject);
		}  else if (adsController != this) {
			Destroy (gameObject);
			return;
		}
		bootup = true;
	}

    // Use this for initialization
    void Start () {

        // All three controllers report into the same handlers, which lets one network's failure
        // pass the request on to the next network in the queue. The queues are filled only after
        // these subscriptions exist.
        admobController.OnClearStaticQueue += OnClearStaticQueue;
        admobController.OnProcessStaticQueue += OnProcessStaticQueue;
        admobController.OnClearVideoQueue += OnClearVideoQueue;
        admobController.OnAdComplete += OnAdmobComplete;
        admobController.OnAdOpening += OnAdmobOpening;
        admobController.OnProcessVideoQueue += OnProcessVideoQueue;


        fbAudienceNetworkController.OnProcessVideoQueue += OnProcessVideoQueue;
        fbAudienceNetworkController.OnClearVideoQueue += OnClearVideoQueue;
        fbAudienceNetworkController.OnProcessStaticQueue += OnProcessStaticQueue;
        fbAudienceNetworkController.OnClearStaticQueue += OnClearStaticQueue;
        fbAudienceNetworkController.OnAdComplete += OnFBComplete;
        fbAudienceNetworkController.OnAdOpening += OnFbOpening;

        
        

        applovinController.OnClearStaticQueue += OnClearStaticQueue;
        applovinController.OnProcessStaticQueue += OnProcessStaticQueue;
        applovinController.OnClearVideoQueue += OnClearVideoQueue;
        applovinController.OnAdComplete += OnApplovinComplete;
        applovinController.OnAdOpening += OnApplovinOpening;
        applovinController.OnProcessVideoQueue += OnProcessVideoQueue;
        

        PopulateVideoQueue();
        PopulateStaticQueue();

    }




    void OnEnable()
    {
       
    }

    void OnDisable()
    {
       
    }
   



  /// <summary>
  /// Called first by PlayVideoWithBackup and then re-entered by each controller that could not
  /// fill, so one request walks the queue recursively. Example with priority [APPLOVIN] and no ad
  /// ready: Applovin is dequeued and calls back here. The queue is now empty, so it is refilled,
  /// adsRunning becomes false and a rewarded request shows a dialog. Applovin then returns false
  /// and is added to the failed list.
  /// </summary>
  public void OnProcessVideoQueue(string location,bool incentivized) {
        // An empty queue means every network in this pass declined; refilling it readies the next
        // request.
        if (videoAdsQueue.Count == 0)
        {
          PopulateVideoQueue();
            SetAdsRunning(false);
            if (incentivized)
            {
                DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
                DialogManager.Instance.ShowSubmitDialog("No Videos are available at this moment. Please try again later!", delegate (bool r) { });
            }
            return;
        }
        processingVideoQueue = true;
        BaseController currentController = videoAdsQueue.Dequeue();
        bool filled = currentController.PlayVideoWithBackup(location, incentivized);
        if (!filled)
        {
            
            // The nested call runs before this line, so failures are recorded deepest-first, in
            // reverse priority order.
            failedVideoAdNetworks.Add(currentController);
        }
    }

    /// <summary>
    /// Same recursive walk as the video queue, but with no dialog when the queue runs out.
    /// </summary>
    public void OnProcessStaticQueue(String location)
    {
        if (staticAdsQueue.Count == 0)
        {
           PopulateStaticQueue();
            SetAdsRunning(false);
            return;
        }
        processingStaticQueue = true;
        BaseController currentController = staticAdsQueue.Dequeue();
        bool filled = currentController.ShowStaticInterstitialWithBackup(location);
        if (!filled)
        {
           
            failedStaticAdNetworks.Add(currentController);
        }
    }


    /// <summary>
    /// Raised by a controller that has just shown an ad. Dropping the remaining networks ends the
    /// walk, and the refill restores the full priority order for the next request.
    /// </summary>
    public void OnClearVideoQueue(string location)
    {
        videoAdsQueue.Clear();
        PopulateVideoQueue();
        SetAdsRunning(true);
    }

    public void OnClearStaticQueue(String location)
    {
        staticAdsQueue.Clear();
        PopulateStaticQueue();
        SetAdsRunning(true);
    }



    /// <summary>
    /// Appends to the existing queue rather than replacing it, so callers clear or drain the queue
    /// first.
    /// </summary>
    void PopulateVideoQueue()
    {
        foreach (AdNetwork ad in adNetworkPriorityVideo)
        {
            switch (ad)
            {
                case AdNetwork.ADMOB:
                    videoAdsQueue.Enqueue(admobController);
                   
                    break;
                   
                case AdNetwork.APPLOVIN:

                   
                    videoAdsQueue.Enqueue(applovinController);
                    
                    
                    break;
                case AdNetwork.FBAUDIENCE_NETWORK:
                    videoAdsQueue.Enqueue(fbAudienceNetworkController);
                    
                    break;

            }
        }
    }

    void PopulateStaticQueue()
    {
        foreach (AdNetwork ad in adNetworkPriorityStatic)
        {
            switch (ad)
            {
                case AdNetwork.APPLOVIN:
                    staticAdsQueue.Enqueue(applovinController);
                    break;
               case AdNetwork.ADMOB:
                    staticAdsQueue.Enqueue(admobController);
                    break;
                case AdNetwork.FBAUDIENCE_NETWORK:
                    staticAdsQueue.Enqueue(fbAudienceNetworkController);
                    break;
            }
        }
    }

    /// <summary>
    /// Capacity 1 is only the starting size; Queue grows as networks are enqueued.
    /// </summary>
    private Queue<BaseController> videoAdsQueue=new Queue<BaseController>(1);
    private Queue<BaseController> staticAdsQueue=new Queue<BaseController>(1);
    /// <summary>
    /// Created for each request and set to null by the post-process coroutine once its networks are
    /// re-cached.
    /// </summary>
    private List<BaseController> failedVideoAdNetworks;
    private List<BaseController> failedStaticAdNetworks;
    /// <summary>
    /// Cached when a video is requested so that UnlockOnAdComplete can deliver the continue reward
    /// later, after the ad has closed.
    /// </summary>
    private ContinueMenu continueMenu;
    
    /// <summary>
    /// Returns whether some network started an ad. The checks run in order: connectivity, then the
    /// removeads preference (which only suppresses non-rewarded videos), then the in-progress flag.
    /// A rewarded request shows a dialog when connectivity or the in-progress check fails.
    /// </summary>
    public bool PlayVideoWithBackup(string location, bool incentivized)
    {
        continueMenu = FindObjectOfType(typeof(ContinueMenu)) as ContinueMenu;
        if (!IsInternetConnected())
        {
            if (incentivized)
            {
                DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
                DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate (bool r) { });
            }
            return false;
        }

        if (!incentivized && PlayerPrefs.GetInt("removeads") == 1) return false;

        if (processingVideoQueue)
        {
            if (incentivized)
            {

                Debug.Log("No Video Ads Available");


                DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
                DialogManager.Instance.ShowSubmitDialog("Fetching Video Ads. Please be patient!", delegate (bool r) { });
            }
            return false;
        }

        // The list must exist before the walk starts, because OnProcessVideoQueue adds to it.
        failedVideoAdNetworks = new List<BaseController>();
        OnProcessVideoQueue(location,incentivized);
        // StartCoroutine runs the coroutine up to its first yield at once, so with no failures
        // processingVideoQueue is cleared before this method returns.
        StartCoroutine(OnPostProcessVideoQueue(location, incentivized));
        return adsRunning;
    }

    /// <summary>
    /// Each failed network is asked to cache after a two-second wait plus an end-of-frame wait.
    /// Three failures therefore keep processingVideoQueue set for at least six seconds. Rewarded
    /// and plain videos are cached through different calls.
    /// </summary>
    IEnumerator OnPostProcessVideoQueue(string location, bool incentivized)
    {
        if (failedVideoAdNetworks != null && failedVideoAdNetworks.Count > 0)
        {
            foreach (BaseController baseController in failedVideoAdNetworks)
            {
                yield return new WaitForSeconds(2);
                yield return new WaitForEndOfFrame();
                if (incentivized)
                    baseController.CacheRewardVideo(location);
                else
                    baseController.CacheVideo(location);
            }
            failedVideoAdNetworks.Clear();
            failedVideoAdNetworks = null;
        }
        processingVideoQueue = false;
        if (location == CONTINUE_REWARD)
        {
           
        }
        
    }



    IEnumerator OnPostProcessStaticQueue(string location)
    {
        if (failedStaticAdNetworks != null && failedStaticAdNetworks.Count > 0)
        {
            foreach (BaseController baseController in failedStaticAdNetworks)
            {
                yield return new WaitForSeconds(2);
                yield return new WaitForEndOfFrame();
                baseController.CacheStaticInterstitial(location);
            }
            failedStaticAdNetworks.Clear();
            failedStaticAdNetworks = null;
        }
        processingStaticQueue = false;
    }

    /// <summary>
    /// Interstitial counterpart of PlayVideoWithBackup, with no dialogs. Here the removeads
    /// preference blocks every interstitial.
    /// </summary>
    public bool ShowInterstitialWithBackup(string location)
    {
        if (!IsInternetConnected())
        {
            
            return false;
        }

        
            if (PlayerPrefs.GetInt("removeads") == 1) return false;
        
            if (processingStaticQueue)
            {
                return false;
            }

            
            failedStaticAdNetworks = new List<BaseController>();
            OnProcessStaticQueue(location);
            StartCoroutine(OnPostProcessStaticQueue(location));
            return adsRunning;
        


    }

    public void PlayVideo(string location)
    {
        PlayVideoWithBackup(location, false);
    }

    public void PlayRewardVideo(string location)
    {
        PlayVideoWithBackup(location, true);
    }

    public void ShowInterstitial(string location)
    {
        
        ShowInterstitialWithBackup (location);
      
    }
    /// <summary>
    /// Banners are repositioned only while the removeads preference is 0; passing true places the
    /// banner at the top.
    /// </summary>
    public void ShowAdmobBannerAtTop()
    {
        if (PlayerPrefs.GetInt("removeads") == 0)
            AdmobController.SharedInstance().RepositionBanner(true);
        
    }

    public void ShowAdmobBannerAtBottom()
    {
        if (PlayerPrefs.GetInt("removeads") == 0)
            AdmobController.SharedInstance().RepositionBanner(false);
    }
    public void DestroyBanner()
    {

        AdmobController.SharedInstance().DestroyBanner();
    }


    public void HideBanner()
    {
        if (AdmobController.SharedInstance())
        {
            AdmobController.SharedInstance().HideBanner();
        }
    }

    public void OnAdmobComplete(string location)
    {

        UnlockOnAdComplete(location);

    }

    public void OnAdmobVideoComplete(string location)
    {

        UnlockOnAdComplete(location);

    }

    public void OnAdmobOpening(string location)
    {
        OnAdOpening(location);
    }

    public void OnFbOpening(string location)
    {
        OnAdOpening(location);
    }

    public void OnApplovinOpening(string location)
    {
        OnAdOpening(location);
    }

    public void OnApplovinComplete(String location)
    {
        UnlockOnAdComplete(location);
    }

    public void OnAdOpening(string location)
    {
        PauseAudio();
    }

    /// <summary>
    /// Shared end point for every network's completion event. It resumes audio and clears
    /// adsRunning before giving the reward, then picks the receiver by location: COINS_REWARD goes
    /// to the GameOverScreen found in the scene, and CONTINUE_REWARD goes to the ContinueMenu
    /// cached at request time. Other locations give no reward. Any exception, including one from a
    /// missing GameOverScreen, is shown in a dialog and not rethrown.
    /// </summary>
    public void UnlockOnAdComplete(String location)
    {
        ResumeAudio();
        adsRunning = false;
        
        try{
            GameOverScreen gameOverScreen = FindObjectOfType(typeof(GameOverScreen)) as GameOverScreen;
            if (location == COINS_REWARD)
            {
                gameOverScreen.OnEarnedSucsessfully();


            }
            else if (location == CONTINUE_REWARD)
            {

                if (continueMenu != null) continueMenu.OnVideoWatchedSuccessfully();
            }
        }
        catch(Exception e)
        {
            DialogManager.Instance.SetLabel("Ok", "Cancel", "Close");
            DialogManager.Instance.ShowSelectDialog("Exception"+e.ToString(), delegate (bool r) { });

        }
       
    }

    /// <summary>
    /// Audio stays paused while the app is in the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
			PauseAudio ();
            videoPlaying = adsRunning;
        } else
        {
		    ResumeAudio();
        }
    }

    /// <summary>
    /// Shows a "SoftBootup" interstitial on resume unless ads were removed or an ad was running at
    /// pause time. A DontShowAds value other than 0 skips one such interstitial and is then reset
    /// to 0 and saved. videoPlaying is cleared in every case.
    /// </summary>
    public void SubSequentBootup()
    {
        
          if (PlayerPrefs.GetInt("removeads") == 0 && !videoPlaying)
          {
              if (PlayerPrefs.GetInt("DontShowAds") == 0)
              {
                ShowInterstitialWithBackup ("SoftBootup");
            }
              else
              {
                  PlayerPrefs.SetInt("DontShowAds", 0);
                  PlayerPrefs.Save();
              }
          }
          videoPlaying = false;
     
        
    }

    bool IsAdsRunning()
    {
        return adsRunning;
    }

    void SetAdsRunning(bool adsRunning)
    {
        this.adsRunning = adsRunning;
    }

    void OnDestroy()
    {
       
    }

    public void PauseAudio()
    {
		AudioListener.pause = true;
    }

    public void ResumeAudio()
    {
		AudioListener.pause = false;
    }

    /// <summary>
    /// Only carrier data and local network reachability count. This reads the device's reported
    /// network state and does not test an actual connection.
    /// </summary>
    public bool IsInternetConnected()
    {
        bool value = false;

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            value = true;

        return value;
    }

    public void OnFBComplete(string location)
    {
        UnlockOnAdComplete(location);
    }

    public void OnUnityAdsComplete(string location)
    {
        UnlockOnAdComplete(location);
    }

    //Store Testing
    public void StoreLoad()
    {
        // Load and StopLoad start and stop the platform's activity indicator, each inside a
        // coroutine that yields one frame afterwards.
        StartCoroutine(Load());
    }

    public void StoreStopLoad()
    {
        StartCoroutine(StopLoad());
    }

    public IEnumerator Load() // yield for fix one lag frame time bug 
    {
        
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
        yield return null;
    }

    public IEnumerator StopLoad() // yield for fix one lag frame time bug
    {
        Handheld.StopActivityIndicator();
        yield return null;
    }
}

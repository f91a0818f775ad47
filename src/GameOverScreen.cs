/*
 * Runs the game-over panel. Init wires the buttons and store events, builds a hidden pool of coin
 * icons, and hides the rate and social buttons that the saved user data marks as done. Show
 * refreshes the panel from Game.userData and Game.score and updates the endless highscore. It also
 * picks whether the unlock or the earn button is shown, and Update pulses that button every frame.
 * A gift or reward plays the GiftAnimation coroutine, which flies the pooled coins to the coin
 * icon and credits coins as each one lands. While that runs, isGiftAnimating blocks Play, Settings
 * and a second payout.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DynamicUI;
using HandyUtilities;
using System;

public class GameOverScreen : DUIPanel
{
    /// <summary>
    /// Groups the scene references the panel drives, serialized so they can be assigned in the
    /// Inspector as one nested block.
    /// </summary>
    [System.Serializable]
    public class Elements
    {
        public Text scoreText;
        public Text bestText;
        public Text coinText;
        public Text rewardText;
        public Text attemptText;

        public Button shareButton;
        public Button gameCenterButton;
        public Button rateUsButton;
        public Button removeAdsButton;
        public Button playButton;

        public DUIToggle muteToggle;

        /// <summary>
        /// Show hides rewardPanel and GiftAnimation reveals it. OnEarnedSucsessfully hides
        /// earnPanel before a payout.
        /// </summary>
        public RectTransform earnPanel;
        public RectTransform rewardPanel;

        public Button earnButton;
        public Button unlockButton;

        public Button achievementsButton;
    }
    /// <summary>
    /// Shown in rewardText when a gift animation starts; the coins credited come from
    /// GiftAnimation's total argument instead.
    /// </summary>
    public int watchAdReward = 5;
    public Elements elements = new Elements();
    /// <summary>
    /// Added to the pulse phase m_earnAnimT each second, in radians.
    /// </summary>
    public float earnAnimationSpeed = 10f;
    /// <summary>
    /// Sin + 1 runs from 0 to 2, so the pulsed scale runs from 1 to 1 + 2 × this; with 1 that is 1x
    /// to 3x.
    /// </summary>
    public float earnAnimationScale = 1f;

    //Gift of the day
    public Button endlessToggle;
    public Button giftButton;
    public Button settingsButton;
    public Button facebookButton;
    public Button twitterButton;
    public GameObject rateUsIAPButton;
    public GameObject socialButtonsRoot;
    public Text endlessScoreText;
    public Text modeText;
    public Text messageText;
    /// <summary>
    /// True from the start of GiftAnimation until its coins are all credited and saved; the guards
    /// in Play, Settings and the gift entry points read it.
    /// </summary>
    bool isGiftAnimating;

    /// <summary>
    /// Phase of the pulse animation in radians, wrapped back to 0 once it reaches 180.
    /// </summary>
    float m_earnAnimT;
    /// <summary>
    /// The single button AnimateEarnPanel scales; Show, SetVisibleButton and GiftAnimation each
    /// replace it.
    /// </summary>
    RectTransform m_visibleButton;

    public RectTransform coinIcon;
    /// <summary>
    /// Size of the coin pool. GiftAnimation adds total / coinCount coins per coin, so 100 / 10
    /// gives 10 each. A total that is not a multiple of this loses the remainder through integer
    /// division.
    /// </summary>
    int coinCount = 10;
    /// <summary>
    /// Clones of coinIcon created in Init; only GiftAnimation moves and shows them.
    /// </summary>
    RectTransform[] coins;
    /// <summary>
    /// Per-coin scatter target, flight progress from 0 to 1, and flight speed, all indexed like
    /// coins and reset at the start of each payout.
    /// </summary>
    Vector2[] coinPositions;
    float[] coinTimers;
    float[] coinSpeeds;

    /// <summary>
    /// Maps a coin's flight timer to the lerp fraction used to move it toward the coin icon.
    /// </summary>
    public AnimationCurve coinCurve;
    /// <summary>
    /// Set by a mode switch so the next SetTexts shows a score of 0 once, instead of the last run's
    /// score.
    /// </summary>
    bool modeCheck;
    /// <summary>
    /// Set on a mode switch and cleared on Play; while set, SetTexts keeps the share button hidden
    /// in both modes.
    /// </summary>
    bool hideShareBtn;
    /// <summary>
    /// Show consumes this flag and runs OnGiftPressed, so another screen can queue a gift for the
    /// next time the panel appears.
    /// </summary>
    public bool giftPending { get; set; }

    /// <summary>
    /// Must run before Show or Update, because it creates the coin pool and the arrays that
    /// GiftAnimation indexes.
    /// </summary>
    public override void Init(DUICanvas c)
    {
        base.Init(c);

        AddListeners();

        elements.muteToggle.Init();
        elements.muteToggle.SetStateImmediatedly(Game.userData.mute);

        OnNewRecord((int)Game.userData.highscore);

        coins = new RectTransform[coinCount];
        for (int i = 0; i < coinCount; i++)
        {
            // Each clone is parented to this panel and stays inactive until a payout needs it.
            coins[i] = Instantiate(coinIcon);
            coins[i].gameObject.SetActive(false);
            coins[i].SetParent(rectTransform);
        }

        coinPositions = new Vector2[coinCount];
        coinTimers = new float[coinCount];
        coinSpeeds = new float[coinCount];

        settingsButton.onClick.AddListener(OnSettingsClicked);

        elements.rateUsButton.gameObject.SetActive(!Game.userData.rated);

        if (Game.userData.likedOnFacebook)
        {
            facebookButton.gameObject.SetActive(false);
        }
        if (Game.userData.followedOnTwitter)
        {
            twitterButton.gameObject.SetActive(false);
        }
        // Once both social actions are done, the whole row is hidden, not just its two buttons.
        if (Game.userData.followedOnTwitter && Game.userData.likedOnFacebook)
        {
            socialButtonsRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Runs once from Init. Calling it again would add each handler a second time, so a single
    /// click would fire twice.
    /// </summary>
    void AddListeners()
    {
        elements.muteToggle.onToggleChange.AddListener(OnMuteToggle);
        elements.earnButton.onClick.AddListener(OnEarnPressed);
        // Unlocking is handled directly by the shape selector, not by this panel.
        elements.unlockButton.onClick.AddListener(Game.UI.shapeSelector.OnUnlockPressed);
        elements.rateUsButton.onClick.AddListener(OnRateUsPressed);
        elements.removeAdsButton.onClick.AddListener(OnRemoveAdsPressed);
        elements.gameCenterButton.onClick.AddListener(OnGameCenterPressed);
        elements.playButton.onClick.AddListener(OnPlayPressed);
        elements.shareButton.onClick.AddListener(OnSharePressed);
        Game.purchaser.onProductPurchasedFailed += OnPurchaseFailed;
        Game.purchaser.onProductPurchasedSucceed += OnPurchaseSucceed;
        Game.onNewRecord.AddListener(OnNewRecord);
        endlessToggle.onClick.AddListener(OnModePressed);
        elements.achievementsButton.onClick.AddListener(GooglePlayServices.ShowAchievementUI);
        giftButton.onClick.AddListener(OnGiftPressed);
    }

    /// <summary>
    /// Ignored while a payout is running, so the panel is not left with coins still in flight.
    /// </summary>
    void OnSettingsClicked()
    {
        if (isGiftAnimating) return;
        Game.UI.settings.ShowWithAnimation();
        HideWithAnimation();
    }

    /// <summary>
    /// Flips and saves the mode, then relabels the panel. modeCheck and hideShareBtn make the next
    /// SetTexts show a zero score and no share button, because the run just shown belongs to the
    /// other mode.
    /// </summary>
    void OnModePressed()
    {
        Game.userData.endlessMode = !Game.userData.endlessMode;

        Analytics.Flurry.Instance.LogEvent(
             "Mode_Changed_Event",
             new System.Collections.Generic.Dictionary<string, string>()
             {
                { "Mode_Changed", ((Game.userData.endlessMode == true)? "Endless_Mode": "Level_Mode") },
             });

        Game.SaveGame();
        modeCheck = true;
        hideShareBtn = true;
        // SetTexts is handed to Game.UI.FadeOut as its callback rather than called here directly.
        Game.UI.FadeOut(() =>
        {
            SetTexts();
        },0.5f, 0f);        
    }

    /// <summary>
    /// Fills the mode, score, tries and best labels from Game.userData; Show and the mode switch
    /// both call it. In endless mode, scoreText holds the run score and endlessScoreText the
    /// highscore. In level mode, endlessScoreText is cleared and scoreText is overwritten near the
    /// end with the current level.
    /// </summary>
    public void SetTexts()
    {
        if (Game.userData.endlessMode)
        {
            modeText.text = Local.Localize("ENDLESS MODE");
            Game.UI.introModeText.text = modeText.text;

            if (modeCheck)
            {
                // Consumes modeCheck, so only the first refresh after a switch shows the zero.
                elements.scoreText.text = Local.Localize("SCORE") + "  " + "0";
                modeCheck = false;
            }
            else
            {
                elements.scoreText.text = Local.Localize("SCORE") + "  " + Game.score;
            }

            if(hideShareBtn)
            {
                elements.shareButton.gameObject.SetActive(false);
            }
            else
            {
                elements.shareButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if (hideShareBtn)
            {
                elements.shareButton.gameObject.SetActive(false);
            }
            else
            {
                elements.shareButton.gameObject.SetActive(true);
            }

            modeText.text = Local.Localize("LEVEL MODE");
            Game.UI.introModeText.text = modeText.text;
            endlessScoreText.text = string.Empty;
        }
        // The tries count is endlessAttemptsCount in endless mode and currentLevelAttempts in
        // level mode.
        elements.attemptText.text = Local.Localize("TRIES")+ string.Format(" {0}",(Game.userData.endlessMode == true? Game.userData.endlessAttemptsCount: Game.userData.currentLevelAttempts));
        if (Game.userData.endlessMode)
        {
            endlessScoreText.text = Local.Localize("BEST") + "   " + Game.userData.highscore;
        }
        else
        {
            elements.scoreText.text = Local.Localize("LEVEL") + "   " + Game.userData.currentLevel;
        }
    }

    void Update()
    {
        AnimateEarnPanel();
    }

    /// <summary>
    /// Phase advances by deltaTime × speed. For example, at speed 10 a full pulse, 2π radians,
    /// takes about 0.63 seconds.
    /// </summary>
    void AnimateEarnPanel()
    {
        m_earnAnimT += Time.deltaTime * earnAnimationSpeed;
        float s = 1f + (Mathf.Sin(m_earnAnimT) + 1f) * earnAnimationScale;
        m_visibleButton.localScale = new Vector3(s, s, s);
        
        // Wrapping keeps the float phase from growing without bound over a long session.
        if (m_earnAnimT >= 180)
        {
            m_earnAnimT = 0;
        }
    }

    /// <summary>
    /// Lets other code choose which element the pulse animation scales.
    /// </summary>
    public void SetVisibleButton(RectTransform rect)
    {
        m_visibleButton = rect;
    }

    /// <summary>
    /// Keeps the settings screen's toggle in step with this one, applies the mute to the sound
    /// system, and saves.
    /// </summary>
    void OnMuteToggle(bool mute)
    {

        Analytics.Flurry.Instance.LogEvent(
              "Mute_Event",
              new System.Collections.Generic.Dictionary<string, string>()
              {
                { "Sound_Button_Pressed", "From_GameOver_Screen"},
              });
        Game.userData.mute = mute;
        Game.UI.settings.muteToggle.SetStateImmediatedly(mute);
        Game.sound.Mute(mute);
        Game.SaveGame();        
    }

    void OnSharePressed()
    {
        var content = "";
        // When offline, only a notice dialog is shown, and the share is neither logged nor
        // attempted.
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate(bool r)
            {

            });
            return;
        }

        Analytics.Flurry.Instance.LogEvent(
              "Share_Event",
              new System.Collections.Generic.Dictionary<string, string>()
              {
                { "Share_Button_Pressed", " "},
              });

        if(Game.userData.endlessMode)
            content = string.Format("OMG #ColorTrail is my new addiction! You gotta try it! colortrail.example @callazo");
        else
            content = string.Format("OMG #ColorTrail is my new addiction! You gotta try it! colortrail.example @callazo");


        Debug.Log("sharecontent : " + content);
        // Shares the screenshot stored at Game.screenShotPath together with the text.
        NativeShare.Instance.ShareScreenshotWithText(content,Game.screenShotPath);
    }

    void OnPlayPressed()
    {
        // Cleared before the guard, so even a press blocked by a running payout re-enables the
        // share button for the next SetTexts.
        hideShareBtn = false;
        if (isGiftAnimating) return;
        HideWithAnimation();
        Game.StartRun();
    }

    /// <summary>
    /// The press is logged before the connectivity check, so offline presses are counted too. The
    /// ad's outcome is not handled here.
    /// </summary>
    void OnEarnPressed()
    {
        Analytics.Flurry.Instance.LogEvent(
             "Video_Ad_Event",
             new System.Collections.Generic.Dictionary<string, string>()
             {
                { "Watch_Video_Ad_Pressed", "From_Game_Over_Screen"},
             });

        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate(bool r)
            {

            });
            return;
        }
        AdsService.SharedInstance().PlayVideoWithBackup(AdsService.COINS_REWARD, true);
    }

    //Gift of the day reward
    IEnumerator GiftAnimation(int total = 100)
    {
        // Marks a payout as running, hides the gift button and stamps the gift time. It then
        // scatters the pooled coins around the earn button and flies them one by one to coinIcon,
        // crediting total / coinCount coins at each landing, before clearing the flag and saving.
        Game.sound.Play(Game.sound.coinAnimation, 1);
        isGiftAnimating = true;
        giftButton.gameObject.SetActive(false);
        // Waits one frame before stamping the time and starting the coins.
        yield return null;

        // Stored as local time in the round-trip format, which parses in any culture.
        Game.userData.lastTimeGiftWasRecieved = System.DateTime.Now.ToString("o");

        elements.rewardText.text = watchAdReward.ToString();
        elements.rewardPanel.gameObject.SetActive(true);
        m_visibleButton = elements.rewardPanel;

        // Both ends are world positions captured once, so moving the buttons mid-flight does not
        // redirect the coins.
        Vector3 coinStartPoint = elements.earnButton.image.rectTransform.position;
        Vector3 coinEndPoint = coinIcon.position;

        for (int i = 0; i < coinCount; i++)
        {
            // Each coin's scatter target is the start point plus a random offset from
            // HandyUtilities.Geometry.RandomVector2.
            coinPositions[i] = coinStartPoint + (Vector3)HandyUtilities.Geometry.RandomVector2(10f, 100f);
            coinTimers[i] = 0;
            // The integer overload of Random.Range excludes its upper bound, so speeds are 8 to 11
            // and one flight lasts about 1/8 to 1/11 of a second.
            coinSpeeds[i] = UnityEngine.Random.Range(8, 12);
        }

        foreach (var c in coins)
        {
            c.gameObject.SetActive(true);
            c.position = coinStartPoint;
        }

        float t = 0f;
        // The scatter phase lasts about a third of a second, since t grows by 3 per second. t is
        // raised before the lerp, and Lerp clamps it, so the last frame places every coin exactly
        // on its target.
        while (t < 1f)
        {
            t += Time.deltaTime * 3;
            for (int i = 0; i < coinCount; i++)
            {
                RectTransform c = coins[i];
                Vector2 p = coinPositions[i];

                c.position = Vector3.Lerp(c.position, p, t);
            }
            yield return null;
        }

        // The coins fly one at a time. Each waits for the previous one to arrive, so the full
        // payout takes coinCount arrivals plus a frame each.
        for (int i = 0; i < coinCount; i++)
        {
            var c = coins[i];
            // The timer is raised before the curve is evaluated, so the last frame uses a timer of
            // 1 or more. Whether the coin lands exactly on the icon depends on coinCurve's value
            // there.
            while (coinTimers[i] < 1f)
            {
                coinTimers[i] += Time.deltaTime * coinSpeeds[i];
                float t_ = coinCurve.Evaluate(coinTimers[i]);
                c.position = Vector3.Lerp(c.position, coinEndPoint, t_);
                yield return null;
            }
            c.gameObject.SetActive(false);
            // Credited per landing, so Game.coins rises in steps during the flight; with the
            // default 100 over 10 coins that is +10 each time.
            Game.coins += total / coinCount;
            yield return null;
        }

        isGiftAnimating = false;
        // Saves once, after every coin is credited.
        Game.SaveGame();
    }

    /// <summary>
    /// Ignored during a payout; otherwise it hides earnPanel and pays a fixed 100 coins through the
    /// animation.
    /// </summary>
    public void OnEarnedSucsessfully()
    {
        if (isGiftAnimating) return;
        elements.earnPanel.gameObject.SetActive(false);
        StartCoroutine(GiftAnimation(100));
    }

    void OnGameCenterPressed()
    {     
        Analytics.Flurry.Instance.LogEvent(
         "GameCenter_Event",
         new System.Collections.Generic.Dictionary<string, string>()
         {
            { "Game_Center_Button_Pressed", " "},
         });
        // The leaderboard call signs the player in first when needed.
        GooglePlayServices.ShowLeaderboardUI();
    }

    /// <summary>
    /// Also run by Show when giftPending is set; it logs the press, then defers to
    /// StartGiftAnimation's guard.
    /// </summary>
    public void OnGiftPressed()
    {
        Analytics.Flurry.Instance.LogEvent(
         "Gift_Event",
         new System.Collections.Generic.Dictionary<string, string>()
         {
            { "Gift_Button_Pressed", " "},
         });
        StartGiftAnimation(100);
    }

    /// <summary>
    /// The guard keeps payouts from overlapping, because all payouts share one set of coin arrays.
    /// </summary>
    public void StartGiftAnimation(int total = 100)
    {
        if (isGiftAnimating) return;
        StartCoroutine(GiftAnimation(total));
    }

    /// <summary>
    /// When offline, only a notice dialog is shown. Otherwise it logs the press, opens the store
    /// page and schedules OnReviewCompleted.
    /// </summary>
    public void OnRateUsPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate(bool r)
            {

            });
            return;
        }

        Analytics.Flurry.Instance.LogEvent(
          "RateUs_Event",
          new System.Collections.Generic.Dictionary<string, string>()
          {
            { "Rate_Us_Button_Pressed", " "},
          });

        Application.OpenURL("market://details?id=com.callazo.colortrailandroid");
        // Invoke looks the method up by its string name, so renaming OnReviewCompleted stops this
        // call with no compile error.
        Invoke("OnReviewCompleted", 0.5f);
    }

    /// <summary>
    /// Sets the width of the rate button's parent to one slot per visible button, starting from 4.
    /// For example, rated but ads not removed gives 3 × 53 = 159.
    /// </summary>
    void ResizePanel()
    {
        int c = 4;
        if (Game.userData.rated)
            c--;
        if (Game.userData.adsRemoved)
            c--;

        var rt = elements.rateUsButton.transform.parent.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(c * m_buttonWidth, rt.sizeDelta.y);
    }

    [SerializeField]
    float m_buttonWidth = 53f;

    /// <summary>
    /// Only acts when the user is not yet rated; all the work happens after the thank-you dialog
    /// closes. It may pay a 100-coin gift, then hides both rate buttons, marks the user rated,
    /// saves, resizes, closes the IAP screen and hides the unlock button.
    /// </summary>
    void OnReviewCompleted()
    {
        if (!Game.userData.rated)
        {
            DUIDialog.instance.Open(Local.Localize("Thank You!"),
                () =>
                {
                    if (AdHTTPService.SharedInstance().canShowReviewButton())
                    {
                        StartGiftAnimation(100);
                    }
                    elements.rateUsButton.gameObject.SetActive(false);
                    rateUsIAPButton.gameObject.SetActive(false);
                    Game.userData.rated = true;
                    Game.SaveGame();

                    ResizePanel(); 
                    Game.UI.iapScreen.HideWithAnimation();
                    elements.unlockButton.gameObject.SetActive(false);
                });
        }
    }

    /// <summary>
    /// Logged before the connectivity check. StoreLoad here is ended by StoreStopLoad in both
    /// purchase callbacks.
    /// </summary>
    void OnRemoveAdsPressed()
    {
        Analytics.Flurry.Instance.LogEvent(
        "Remove_Ads_Event",
        new System.Collections.Generic.Dictionary<string, string>()
        {
            { "Remove_Ads_Button_Pressed", " "},
        });

        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate(bool r)
            {

            });
            return;
        }
        AdsService.SharedInstance().StoreLoad();
        Game.purchaser.BuyProductID(Game.purchaser.products.Find((Purchaser.GameProduct p) => p.ProductID == Game.instance.removeAdsProductID));
    }

    /// <summary>
    /// Every purchase ends the store loading state, but only the remove-ads product changes
    /// anything here. That flag is written both to userData and to the "removeads" PlayerPrefs key,
    /// and the banner is destroyed.
    /// </summary>
    void OnPurchaseSucceed(string id)
    {
        Analytics.Flurry.Instance.LogEvent(
         "Purchase_Event",
         new System.Collections.Generic.Dictionary<string, string>()
         {
            { "Item_Purchased", id},
         });

        AdsService.SharedInstance().StoreStopLoad();
        if (id == Game.instance.removeAdsProductID)
        {
            DUIDialog.instance.Open(Local.Localize("Congratulations! Ads Removed"));
            Game.userData.adsRemoved = true;
            PlayerPrefs.SetInt("removeads", 1);
            elements.removeAdsButton.gameObject.SetActive(false);
            AdsService.SharedInstance().DestroyBanner();
            Game.SaveGame();

            ResizePanel();
        }
    }

    /// <summary>
    /// A failure only ends the store loading state; the message is not shown.
    /// </summary>
    void OnPurchaseFailed(string msg)
    {
        AdsService.SharedInstance().StoreStopLoad();
    }

    void OnNewRecord(int record)
    {
    }

    /// <summary>
    /// In endless mode, a score above Game.previousScore draws a random positive message and any
    /// other score a negative one; level mode draws from endlessNegativeMessages.
    /// </summary>
    void ShowMessage()
    {
        if(Game.userData.endlessMode)
        {
            if (Game.previousScore < Game.score)
            {
                messageText.text = Local.Localize(Game.UI.endlessPositiveMessages.Random());
            }
            else
            {
                messageText.text = Local.Localize(Game.UI.endlessNegativeMessages.Random());
            }
        }
        else
        {
            messageText.text = Local.Localize(Game.UI.endlessNegativeMessages.Random());
        }
    }

    /// <summary>
    /// Order matters. The highscore is updated before SetTexts, so BEST shows the new record, and
    /// the visible button is chosen after base.Show. The pending gift and the interstitial ad come
    /// last.
    /// </summary>
    public override void Show()
    {
        // The second rate button shows only when the ad service allows review buttons and the user
        // has not rated yet.
        if (AdHTTPService.SharedInstance().canShowReviewButton())
        {
            rateUsIAPButton.gameObject.SetActive(!Game.userData.rated);
        }
        else
        {
            rateUsIAPButton.gameObject.SetActive(false);
        }

        if (Game.userData.endlessMode)
        {
            Analytics.Flurry.Instance.LogEvent(
               "GameOver_Event",
               new System.Collections.Generic.Dictionary<string, string>()
               {
                 { "Endless_Game_Is_Over", "Score" + Game.score},
               });
        }
        else
        {
            Analytics.Flurry.Instance.LogEvent(
             "GameOver_Event",
             new System.Collections.Generic.Dictionary<string, string>()
             {
                { "Level_Game_Is_Over", "Level" + Game.userData.currentLevel},
             });
        }

        ShowMessage();

        Game.UI.playScreen.coinText.gameObject.SetActive(false);
        Game.UI.playScreen.levelText.gameObject.SetActive(false);
        Game.UI.attemptsText.gameObject.SetActive(false);


        // Only endless mode keeps a highscore, and it is reported and saved only when beaten.
        if (Game.userData.endlessMode && Game.userData.highscore < Game.score)
        {
            Game.userData.highscore = Game.score;
            Game.achievementManager.ReportEndlessScore(Game.score);
            Game.SaveGame();
        }

        ResizePanel();

        Game.sound.FadeLayerOut(1, 5);
        Game.sound.FadeLayerOut(2, 5);

        elements.rewardPanel.gameObject.SetActive(false);

        elements.removeAdsButton.gameObject.SetActive(!Game.userData.adsRemoved);

        SetTexts();

        elements.rateUsButton.gameObject.SetActive(!Game.userData.rated);

        base.Show();

        // When a locked character is affordable, the unlock button is pulsed and the earn button
        // hidden; otherwise the reverse.
        if (Game.HasLockedCharacters() && Game.coins >= Game.characterPrice)
        {
            m_visibleButton = elements.unlockButton.image.rectTransform;
            elements.earnButton.gameObject.SetActive(false);
        }
        else
        {
            m_visibleButton = elements.earnButton.image.rectTransform;
            elements.unlockButton.gameObject.SetActive(false);
        }

        // Re-shows the chosen button, since an earlier Show may have hidden it.
        m_visibleButton.gameObject.SetActive(true);
    
        elements.coinText.text = Game.userData.coins.ToString();
        Game.UI.shapeSelector.MoveTo(Game.userData.currentShape);

        if (giftPending)
        {
            // Cleared before the gift starts, so the gift runs once per request.
            giftPending = false;
            OnGiftPressed();
        }       

        // Shows an interstitial whenever intercount is a nonzero even number, then resets it. For
        // example, 2 shows one, while 0, 1 and 3 do not.
        if (AdsService.SharedInstance().intercount != 0 && AdsService.SharedInstance().intercount%2==0)
        {
            AdsService.SharedInstance().ShowInterstitialWithBackup("GameOver");
            AdsService.SharedInstance().intercount = 0;
        }
    }
}

// Scene, UI half (S2): what Unity would load from the main scene file for the UI: the canvas, every
// panel, button, text and toggle the UI scripts expect, with their inspector values and the listeners
// the scene wires in the inspector.
// Interface with host/Scene.cs (S1), as its notes say: Scene.Load calls BuildUI(game, controller)
// between BeginLoad and EndLoad; BuildUI sets on `game` m_uiManager, weeklyReward, eventSystem and the
// `cell` of the purchaser's products (products[0] remove-ads, products[1] coin pack), and on
// `controller` title and debugText (left to S2). Uses S1's Set, Get and NewSprite.
// Every clickable object has a name of its own (the host's `click NAME`).
using System.Collections.Generic;
using DynamicUI;
using HandyUtilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scene
{
    static void BuildUI(Game game, Controller controller)
    {
        GameObject esObject = new GameObject("EventSystem");
        game.eventSystem = esObject.AddComponent<EventSystem>();

        RectTransform canvasRect = UIRect("Canvas", null);
        Canvas canvas = canvasRect.gameObject.AddComponent<Canvas>();
        canvasRect.gameObject.AddComponent<DUICanvas>();
        canvasRect.sizeDelta = new Vector2(360f, 640f);
        Transform root = canvasRect;

        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        Set(game, "m_uiManager", ui);
        ui.positiveMessages = new[] { "AWESOME!", "GREAT!", "WELL DONE!" };
        ui.negativeMessages = new[] { "TRY AGAIN!", "SO CLOSE!", "DON'T GIVE UP!" };
        ui.endlessPositiveMessages = new[] { "NEW BEST!", "AWESOME!", "GREAT!" };
        ui.endlessNegativeMessages = new[] { "TRY AGAIN!", "SO CLOSE!", "DON'T GIVE UP!" };

        controller.title = UIText("Title", root, "COLOR TRAIL").gameObject;

        // Start panel: the intro menu over the intro run.
        RectTransform start = UIRect("StartPanel", root);
        ui.startPanel = start.gameObject;
        ui.playButton = UIButton("PlayButton", start, "TAP TO PLAY");
        ui.endlessModeyButton = UIButton("EndlessModeButton", start, "ENDLESS");
        ui.levelModeButton = UIButton("LevelModeButton", start, "LEVELS");
        ui.endlessButton = UIButton("EndlessButton", start, null);
        ui.modeName = UIText("ModeName", ui.endlessButton.transform, "MODE");
        ui.introModeText = UIText("IntroModeText", start, "LEVEL MODE");
        ui.muteToggle = UIToggle("MuteToggle", start);
        ui.shadowsToggle = UIToggle("ShadowsToggle", start);
        ui.modeBG = UIImage("ModeBG", root).gameObject;

        ui.playScreen = BuildPlayScreen(root, ui);
        ui.tutorialScreen = BuildTutorialScreen(root);
        ui.gameOverScreen = BuildGameOverScreen(root, ui, game, canvas);
        ui.settings = BuildSettings(root);
        ui.continueMenu = BuildContinueMenu(root);
        ui.iapScreen = BuildIAPScreen(root, game, ui.gameOverScreen);
        Set(game, "weeklyReward", BuildWeeklyReward(root));
        BuildDialog(root);

        controller.debugText = UIText("DebugText", root, "");
        UIText("FPSMeter", root, "0").gameObject.AddComponent<FPSMeter>();

        // Drawn over everything; UIManager fades it out on start.
        ui.fadeImage = UIImage("FadeImage", root);
        ui.fadeImage.color = Color.white;
    }

    static PlayScreen BuildPlayScreen(Transform root, UIManager ui)
    {
        RectTransform r = UIRect("PlayScreen", root);
        PlayScreen p = r.gameObject.AddComponent<PlayScreen>();
        RectTransform circle = UIRect("ScoreCircle", r);
        p.scoreCircle = circle.gameObject;
        p.circle = circle.gameObject.AddComponent<Image>();
        p.scoreText = UIText("ScoreText", circle, "0");
        p.coinText = UIText("CoinText", r, "0");
        p.tipText = UIText("TipText", r, "TAP TO TURN");
        p.levelText = UIText("LevelText", r, "LEVEL 1");
        p.countDown = UIText("CountDownText", r, "3");
        p.tapToPlay = UIText("TapToPlayText", r, "TAP TO PLAY");
        p.messageText = UIText("MessageText", r, "LEVEL COMPLETED");
        p.attemptTxt = UIText("AttemptsText", r, "TRIES");
        ui.attemptsText = p.attemptTxt;
        p.resumeButton = UIButton("ResumeButton", r, "RESUME");
        p.resumeButton.image.rectTransform.localPosition = new Vector3(0f, -40f, 0f);
        p.resumeButtonAnimation = Bounce();
        RectTransform pause = UIRect("PauseButton", r);
        pause.gameObject.AddComponent<Image>();
        p.pauseButton = pause.gameObject.AddComponent<DUIButton>();
        RectTransform tap = UIRect("TapToPlayButton", r);
        tap.gameObject.AddComponent<Image>();
        p.tapToPlayButton = tap.gameObject.AddComponent<Raycaster>();
        return p;
    }

    static TutorialScreen BuildTutorialScreen(Transform root)
    {
        RectTransform r = UIRect("TutorialScreen", root);
        TutorialScreen t = r.gameObject.AddComponent<TutorialScreen>();
        t.messageText = UIText("TutorialMessageText", r, "TAP TO TURN");
        t.fingerTravelDistance = 30f;
        TutorialScreen.Elements e = new TutorialScreen.Elements();
        Set(e, "m_playButton", UIButton("TutorialButton", r, null));
        Set(e, "m_tapToPlayText", UIText("TutorialTapText", r, "TAP"));
        Set(e, "m_fingerRect", UIImage("Finger", r).rectTransform);
        Set(e, "m_tapEffectRect", UIImage("TapEffect", r).rectTransform);
        Set(t, "m_elements", e);
        return t;
    }

    static GameOverScreen BuildGameOverScreen(Transform root, UIManager ui, Game game, Canvas canvas)
    {
        RectTransform r = UIRect("GameOverScreen", root);
        GameOverScreen g = r.gameObject.AddComponent<GameOverScreen>();
        GameOverScreen.Elements e = g.elements;
        g.watchAdReward = 5;
        g.earnAnimationSpeed = 10f;
        g.earnAnimationScale = 0.05f;
        g.coinCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        g.modeText = UIText("ModeText", r, "LEVEL MODE");
        e.scoreText = UIText("GameOverScoreText", r, "SCORE");
        e.bestText = UIText("BestText", r, "BEST");
        g.endlessScoreText = UIText("EndlessScoreText", r, "BEST");
        e.attemptText = UIText("TriesText", r, "TRIES");
        g.messageText = UIText("GameOverMessageText", r, "TRY AGAIN!");
        RectTransform coinIcon = UIImage("CoinIcon", r).rectTransform;
        g.coinIcon = coinIcon;
        e.coinText = UIText("GameOverCoinText", r, "0");

        e.playButton = UIButton("GameOverPlayButton", r, "PLAY");
        g.endlessToggle = UIButton("ModeButton", r, "MODE");
        g.settingsButton = UIButton("SettingsButton", r, null);
        e.shareButton = UIButton("ShareButton", r, "SHARE");
        e.muteToggle = UIToggle("GameOverMuteToggle", r);

        // The row ResizePanel fits to the buttons left: leaderboard, achievements, rate, remove ads.
        RectTransform row = UIRect("ButtonsRow", r);
        row.sizeDelta = new Vector2(4 * 53f, 53f);
        e.gameCenterButton = UIButton("LeaderboardButton", row, null);
        e.achievementsButton = UIButton("AchievementsButton", row, null);
        e.rateUsButton = UIButton("RateUsButton", row, null);
        e.removeAdsButton = UIButton("RemoveAdsButton", row, null);

        // Free coins: rewarded video, gift of the day, unlock a shape; the shown one pulses.
        e.earnPanel = UIRect("EarnPanel", r);
        e.earnButton = UIButton("EarnButton", e.earnPanel, "FREE COINS");
        e.rewardPanel = UIRect("RewardPanel", r);
        e.rewardText = UIText("RewardText", e.rewardPanel, "5");
        e.unlockButton = UIButton("UnlockButton", r, "UNLOCK");
        g.giftButton = UIButton("GiftButton", r, "FREE GIFT");

        RectTransform social = UIRect("SocialButtons", r);
        g.socialButtonsRoot = social.gameObject;
        g.facebookButton = UIButton("FacebookButton", social, null);
        g.facebookButton.onClick.AddListener(game.OpenFacebook);
        g.twitterButton = UIButton("TwitterButton", social, null);
        g.twitterButton.onClick.AddListener(game.OpenTwitter);

        // The shapes strip: a container laid out by its grid, one cell per shape cloned from "Cell".
        RectTransform strip = UIRect("ShapeSelector", r);
        strip.sizeDelta = new Vector2(360f, 100f);
        strip.gameObject.AddComponent<Image>();
        ShapeSelector s = strip.gameObject.AddComponent<ShapeSelector>();
        ui.shapeSelector = s;
        s.canvas = canvas;
        s.container = UIRect("Shapes", strip);
        s.container.sizeDelta = new Vector2(0f, 100f);
        GridLayoutGroup grid = s.container.gameObject.AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(80f, 80f);
        grid.spacing = new Vector2(20f, 0f);
        s.cellPrefab = UIImage("Cell", s.container);
        UIImage("lock", s.cellPrefab.transform);
        s.lockedIcon = NewSprite();
        s.cellNameText = UIText("ShapeNameText", r, "CUBE");
        s.priceText = UIText("PriceText", r, "100");
        return g;
    }

    static SettingsScreen BuildSettings(Transform root)
    {
        RectTransform r = UIRect("SettingsScreen", root);
        SettingsScreen s = r.gameObject.AddComponent<SettingsScreen>();
        UIText("SettingsTitle", r, "SETTINGS");
        s.muteToggle = UIToggle("SettingsMuteToggle", r);
        SettingsScreen.Elements e = new SettingsScreen.Elements();
        Set(e, "m_facebookButton", UIButton("SettingsFacebookButton", r, null));
        Set(e, "m_twitterButton", UIButton("SettingsTwitterButton", r, null));
        Set(e, "m_restoreButton", UIButton("RestoreButton", r, "RESTORE PURCHASES"));
        Set(e, "m_pelnodorButton", UIButton("PublisherButton", r, "MORE GAMES"));
        Set(e, "m_backButton", UIButton("BackButton", r, "BACK"));
        Set(s, "m_elements", e);
        // The developer's links, wired in the inspector.
        UIText("CreditsText", r, "DEVELOPED BY");
        s.facebookButton = UIButton("DeveloperFacebookButton", r, null);
        s.facebookButton.onClick.AddListener(s.OnNanoFBPressed);
        s.twitterButton = UIButton("DeveloperTwitterButton", r, null);
        s.twitterButton.onClick.AddListener(s.OnNanoTwitterPressed);
        UIButton("DeveloperButton", r, null).onClick.AddListener(s.OnNanoPressed);
        return s;
    }

    static ContinueMenu BuildContinueMenu(Transform root)
    {
        RectTransform r = UIRect("ContinueMenu", root);
        ContinueMenu c = r.gameObject.AddComponent<ContinueMenu>();
        c.ressurectionPrice = 20;
        UIText("ContinueText", r, "CONTINUE?");
        c.timerText = UIText("TimerText", r, "3");
        c.watchVideoButton = UIButton("WatchVideoButton", r, "WATCH VIDEO");
        c.payCoinsButton = UIButton("PayCoinsButton", r, null);
        c.payCoinsText = UIText("PayCoinsText", c.payCoinsButton.transform, "20");
        c.cancelButton = UIButton("NoThanksButton", r, "NO THANKS");
        // The 3-2-1 before the run goes on shows after this menu has hidden, so it lies outside it.
        c.countDownText = UIText("ContinueCountDownText", root, "3");
        c.countDownText.gameObject.SetActive(false);
        return c;
    }

    static IAPScreen BuildIAPScreen(Transform root, Game game, GameOverScreen gameOver)
    {
        RectTransform r = UIRect("IAPScreen", root);
        IAPScreen iap = r.gameObject.AddComponent<IAPScreen>();
        UIText("ShopTitle", r, "SHOP");
        List<Purchaser.GameProduct> products = Get<Purchaser>(game, "m_purchaser").products;
        products[0].cell = ProductCell("RemoveAdsCell", r, "BuyRemoveAdsButton", "NO ADS", 0);
        products[1].cell = ProductCell("CoinPackCell", r, "BuyCoinsButton", "1000 COINS", 1000);
        Image restore = UIImage("RestorePurchasesButton", r);
        restore.gameObject.AddComponent<RestorePurchasesButton>();
        UIText("RestorePurchasesLabel", restore.transform, "RESTORE PURCHASES");
        Button rate = UIButton("RateUsIAPButton", r, "RATE US");
        rate.gameObject.AddComponent<RateUsButton>();
        rate.onClick.AddListener(gameOver.OnRateUsPressed);
        gameOver.rateUsIAPButton = rate.gameObject;
        Button like = UIButton("FBLikeButton", r, "LIKE US");
        Set(like.gameObject.AddComponent<FBLikeButton>(), "clickButton", like);
        UIButton("IAPCloseButton", r, null).onClick.AddListener(iap.HideWithAnimation);
        return iap;
    }

    static ProductCell ProductCell(string name, Transform parent, string buttonName, string label, int reward)
    {
        RectTransform r = UIRect(name, parent);
        ProductCell cell = r.gameObject.AddComponent<ProductCell>();
        cell.reward = reward;
        UIText(name + "Text", r, label);
        Set(cell, "m_buyButton", UIButton(buttonName, r, null));
        Set(cell, "m_priceText", UIText(name + "Price", r, ""));
        return cell;
    }

    static WeeklyReward BuildWeeklyReward(Transform root)
    {
        RectTransform r = UIRect("WeeklyReward", root);
        WeeklyReward w = r.gameObject.AddComponent<WeeklyReward>();
        w.group = r.gameObject.AddComponent<CanvasGroup>();
        w.coinCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        w.message = UIText("RewardMessage", r, "DAILY REWARD");
        w.levelText = UIText("RewardLevelText", r, "LEVEL 1");
        w.coinTextRB = UIText("RewardCoinText", r, "0");
        w.coinIcon = UIImage("RewardCoinIcon", r).rectTransform;
        // Day tiles; WeeklyReward finds their parts by these child names.
        w.toggles = new GameObject[4];
        for (int i = 0; i < w.toggles.Length; i++)
        {
            RectTransform tile = UIRect("Day" + (i + 1), r);
            tile.localPosition = new Vector3(-120f + 80f * i, 0f, 0f);
            UIImage("blue", tile);
            UIImage("pink", tile);
            UIImage("check", tile);
            UIText("dayText", tile, "DAY " + (i + 1));
            UIText("coinText", tile, "20");
            w.toggles[i] = tile.gameObject;
        }
        RectTransform timers = UIRect("Timers", r);
        w.timers = timers.gameObject;
        UIText("NextRewardText", timers, "NEXT REWARD IN");
        w.hours = UIText("Hours", timers, "00");
        w.mins = UIText("Mins", timers, "00");
        w.secs = UIText("Secs", timers, "00");
        Button claim = UIButton("ClaimButton", r, "CLAIM");
        claim.onClick.AddListener(w.Claim);
        w.claimButton = claim.gameObject;
        Button close = UIButton("RewardCloseButton", r, "CLOSE");
        close.onClick.AddListener(w.Close);
        w.closeButton = close.gameObject;
        return w;
    }

    static void BuildDialog(Transform root)
    {
        RectTransform r = UIRect("Dialog", root);
        r.gameObject.AddComponent<Image>();
        DUIDialog dialog = r.gameObject.AddComponent<DUIDialog>();
        UIText("DialogText", r, "");
        RectTransform ok = UIRect("DialogOKButton", r);
        ok.gameObject.AddComponent<Image>();
        UIText("DialogOKText", ok, "OK");
        DUIButton okButton = ok.gameObject.AddComponent<DUIButton>();
        okButton.onClick.AddListener(dialog.Close);
    }

    // The resume button's bob: up 10 and back over a second, repeated.
    static CurvedAnimation Bounce()
    {
        CurvedAnimation a = new CurvedAnimation();
        a.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 10f), new Keyframe(1f, 0f));
        a.duration = 1f;
        return a;
    }

    static RectTransform UIRect(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        RectTransform r = go.AddComponent<RectTransform>();
        if (parent != null)
            r.SetParent(parent);
        return r;
    }

    static Text UIText(string name, Transform parent, string text)
    {
        Text t = UIRect(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image UIImage(string name, Transform parent)
    {
        Image image = UIRect(name, parent).gameObject.AddComponent<Image>();
        image.sprite = NewSprite();
        return image;
    }

    // A button is an Image with a Button on it, and its label a child Text.
    static Button UIButton(string name, Transform parent, string label)
    {
        Image image = UIImage(name, parent);
        Button b = image.gameObject.AddComponent<Button>();
        if (label != null)
            UIText(name + "Label", image.transform, label);
        return b;
    }

    static DUIToggle UIToggle(string name, Transform parent)
    {
        Image image = UIImage(name, parent);
        return image.gameObject.AddComponent<DUIToggle>();
    }
}

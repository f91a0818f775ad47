/*
 * Holds the game's single instance and exposes its components, events and saved player data
 * through static properties, so other scripts use Game members without a reference. Awake sets
 * things up in a fixed order: localization, an optional save wipe, the instance pointer, the save
 * load (which also spawns shapes and runs the daily streak), the current shape, component Init
 * calls, then intro, theme and coin display. A run starts in StartRun and ends in KillPlayer,
 * which may offer one continue per run. Continue, Pause and Resume switch the time scale and the
 * UI event system. Unlocks, records and social links write UserData and persist it with SaveGame
 * as JSON in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Analytics;
using HandyUtilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Serialized as a whole by JsonUtility into the single PlayerPrefs string that SaveGame writes
    /// and LoadSave reads.
    /// </summary>
    [Serializable]
    public class UserData
    {
        /// <summary>
        /// Streak day for LoadSave's daily bonus; it resets to 0 once it reaches 7 and restarts at
        /// 1 after a gap of more than one calendar day.
        /// </summary>
        public int dayPlayedInARow;
        /// <summary>
        /// Stored in the round-trip format ("o"), which DateTime.Parse reads back in any culture.
        /// </summary>
        public string lastTimePlayed;
        /// <summary>
        /// Round-trip timestamp of the last gift; LoadSave backdates an empty value by 7 hours, so
        /// IsGiftReady, which needs 6, is true at once.
        /// </summary>
        public string lastTimeGiftWasRecieved;
        public int currentLevelAttempts;
        public bool endlessMode;
        public bool rated;
        public float highscore;
        public bool mute;
        public bool useShadows;
        public int gamesPlayed;
        public float totalMetersTravelled;
        /// <summary>
        /// Index into the shapes list; Awake selects the shape at this index, so it must stay below
        /// the list's size.
        /// </summary>
        public int currentShape;
        public int attemptsCount;
        public int endlessAttemptsCount;
        /// <summary>
        /// Starting balance for a new save; the static coins property wraps this field and
        /// refreshes the coin labels.
        /// </summary>
        public int coins = 10;
        public bool adsRemoved;
        public bool purchasesRestored;
        public bool completedTutorial;
        public Level lastLevel;
        public bool followedOnTwitter;
        public bool likedOnFacebook;

        /// <summary>
        /// One flag per shape, parallel to the shapes list; UnlockShape writes true on unlock, and
        /// LoadSave copies each entry into the shape's unlocked field. It starts empty, so the
        /// first LoadSave resizes it.
        /// </summary>
        public bool[] shapesLockData = new bool[0];

        // starts at 1
        public int currentLevel = 1;
    }

    /// <summary>
    /// A concrete subclass, so that a UnityEvent carrying an int can be serialized and wired in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class ScoreEvent : UnityEvent<int>
    {
    }

	/// <summary>
	/// When set, Awake deletes all PlayerPrefs before the save is read, so LoadSave starts from a
	/// new UserData.
	/// </summary>
	public bool wipeSave;

    public int m_characterPrice = 1;
    public string removeAdsProductID = "com.callazo.colortrail.removeads";
    public string shareText = "OMG #ColorTrail is my new addiction! You gotta try it! hyperurl.co/colortrail @callazo";
    public string storeURL;
    public string faceBookPage = "https://www.facebook.com/quaveren";
    public string twitterPage = "https://twitter.com/quaveren";

    [SerializeField] private Material spillMat;
    [SerializeField] private Material obstacleMat0;
    [SerializeField] private Material obstacleMat1;
    [SerializeField] private Material pillarMat;
    [SerializeField] private Material pathMat;
    [SerializeField] private Material paintMat;
    [SerializeField] private Material fogMat;
    [SerializeField] private Material obstacleGradient;
    [SerializeField] private Material coinMat;
    [SerializeField] private Material arrowMat;
    [SerializeField] private Material uiMainColor;

    [SerializeField] private List<Shape> m_shapes = new List<Shape>();

    /// <summary>
    /// Every static accessor below forwards to m_instance, so none works until Awake has assigned
    /// it; paintColor reads the paint material's main color, which SetTheme sets.
    /// </summary>
    public static Color paintColor
    {
        get { return m_instance.paintMat.color; }
    }

    public static Purchaser purchaser
    {
        get { return m_instance.m_purchaser; }
    }

    public Theme currentTheme;

    public Theme[] themes;
    public Splashes splash;

    public Texture2D iconForSharing;
    private Texture2D m_screenShot;

    public bool restoreCheck;

    public static List<Shape> shapes
    {
        get { return m_instance.m_shapes; }
    }

    public static Controller controller
    {
        get { return m_instance.m_controller; }
    }

    public static Player player
    {
        get { return m_instance.m_player; }
    }

    public static UserData userData
    {
        get { return m_instance.m_userData; }
    }

    public static SoundManager sound
    {
        get { return m_instance.m_soundManager; }
    }

    public static UnityEvent onGameOver
    {
        get { return m_instance.m_onGameOver; }
    }

    public static ScoreEvent onNewRecord
    {
        get { return m_instance.m_onNewRecord; }
    }

    public static UnityEvent onRunStart
    {
        get { return m_instance.m_onRunStart; }
    }

    public static UnityEvent onContinue
    {
        get { return m_instance.m_onRetryPressed; }
    }

    public static UnityEvent onGameLoaded
    {
        get { return m_instance.m_onGameLoaded; }
    }

    public static AchievementManager achievementManager
    {
        get { return m_instance.m_achievementsManager; }
    }

    public static UIManager UI
    {
        get { return m_instance.m_uiManager; }
    }

    public static Game instance { get { return m_instance; } }

    public static int previousScore { get; set; }

    /// <summary>
    /// Set by TakeScreenshot to a fixed file name under the persistent data path.
    /// </summary>
    public static string screenShotPath { get; private set; }

    public static int score
    {
        get { return m_instance.m_score; }
        // Setting the score also refreshes the play screen: the font size goes back to 21, the
        // circle is enabled on first use, and the text is replaced.
        set
        {
            UI.playScreen.scoreText.fontSize = 21;
            m_instance.m_score = value;
            if (!UI.playScreen.circle.enabled)
                UI.playScreen.circle.enabled = true;
            UI.playScreen.scoreText.text = value.ToString();
        }
    }

    public static int coins
    {
        get { return userData.coins; }
        // Writes go to userData and both coin labels but are not saved; callers such as
        // UnlockShape call SaveGame themselves.
        set
        {
            userData.coins = value;
            UI.gameOverScreen.elements.coinText.text = value.ToString();
			UI.playScreen.coinText.text = value.ToString();
        }
    }

    public static int characterPrice
    {
        get { return m_instance.m_characterPrice; }
    }

    private int m_score;

    /// <summary>
    /// Counts StartRun calls in this process; it is not saved.
    /// </summary>
    private int m_sessionCount;
    /// <summary>
    /// Allows one continue per run: StartRun clears it, and KillPlayer or Continue set it.
    /// </summary>
    private bool m_secondLifeUsed;
    private const string USER_DATA_PREFS_KEY = "userdata";

    [SerializeField] private WeeklyReward weeklyReward;
    [SerializeField] private ScreenshotTaker m_screenTaker;
    [SerializeField] private ProceduralGround m_ground;
    [SerializeField] private AchievementManager m_achievementsManager;
    [SerializeField] private UIManager m_uiManager;
    [SerializeField] private Local m_local;
    [SerializeField] private SoundManager m_soundManager;
    [SerializeField] private Player m_player;
    [SerializeField] private Controller m_controller;
    [SerializeField] private Purchaser m_purchaser;

    [SerializeField] private UnityEvent m_onGameOver;
    [SerializeField] private UnityEvent m_onRunStart;
    [SerializeField] private UnityEvent m_onRetryPressed;
    [SerializeField] private UnityEvent m_onGameLoaded;
    [SerializeField] private ScoreEvent m_onNewRecord;

    private UserData m_userData;

    public EventSystem eventSystem;

    private static Game m_instance;

    void Awake()
    {
        // Localization is set up before any text is shown, and the weekly reward before LoadSave
        // calls its Show.
        m_local.Init();
        weeklyReward.Init();
        Local.LocalizeAll();

		if (wipeSave) 
		{
			PlayerPrefs.DeleteAll ();
		}

        // Assigned before LoadSave, because LoadSave and every static accessor read m_instance.
        m_instance = this;

        LoadSave();

        // Set the player's shape
        SetCurrentShape(m_shapes[userData.currentShape]);

        // Runs after the save is loaded and SetCurrentShape has assigned controller.player, so
        // Controller.Init already sees the chosen player.
        LoadComponents();

        onGameLoaded.Invoke();

        LocalNotification.Init();

        ShowIntro();

        SetTheme(currentTheme);

        // Assigning through the property copies the loaded balance into the coin labels.
        coins = userData.coins;

        GooglePlayServices.Authenticate(true);
    }

    private void OnAuthenticate(bool success)
    {
        
    }

    /// <summary>
    /// Recolors shared materials and the main camera from the theme, and passes the camera
    /// background color as the second color of the pillar, path, spill and obstacle gradient
    /// materials. A paint color pair is drawn at random from theme.paintColors on each call, so
    /// applying the same theme again can change the paint.
    /// </summary>
    public static void SetTheme(Theme theme)
    {
        m_instance.currentTheme = theme;
        m_instance.pillarMat.SetColor("_Color", theme.pillar);
        m_instance.pillarMat.SetColor("_Color2", theme.camera);

        m_instance.pathMat.SetColor("_Color", theme.path);
        m_instance.pathMat.SetColor("_Color2", theme.camera);

        Theme.SpillColor color = theme.paintColors.Random();

        m_instance.spillMat.SetColor("_Color", color.spill);
        m_instance.spillMat.SetColor("_Color2", theme.camera);

        m_instance.paintMat.SetColor("_Color", color.top);

        m_instance.fogMat.SetColor("_Color", theme.fog);

        m_instance.obstacleGradient.SetColor("_Color", theme.obstacle0);
        m_instance.obstacleGradient.SetColor("_Color2", theme.camera);

        m_instance.obstacleMat0.SetColor("_Color", theme.obstacle0);
        m_instance.obstacleMat1.SetColor("_Color", theme.obstacle1);

        // Only the arrow's RGB comes from the theme; the material's current alpha is kept.
        m_instance.arrowMat.SetColor("_Color", theme.arrow.SetAlpha(m_instance.arrowMat.color.a));

		m_instance.uiMainColor.SetColor ("_Color", theme.uiMainColor);

        m_instance.pathMat.SetFloat("_OffsetX", theme.offsetX);

        m_instance.coinMat.SetColor("_Color", theme.coin);

        Camera.main.backgroundColor = theme.camera;
    }

    public static void ShowTutorialScreen()
    {
        controller.title.gameObject.SetActive(false);
        UI.startPanel.gameObject.SetActive(false);
        controller.isShowingTutorial = true;
        UI.tutorialScreen.Show();
        UI.playScreen.Hide();
    }

    public static void ShowIntro()
    {
        controller.isShowingIntro = true;
        UI.playScreen.Hide();
    }



    public void LoadComponents()
    {
        m_purchaser.Init();
        m_ground.Init();
        m_uiManager.Init();
        m_soundManager.Init();
        m_controller.Init();
    }

    // Returns the unlocked shape or null
    public static Shape UnlockRandomShape()
    {
        // The analytics event is logged before the check, so it fires even when every shape is
        // already unlocked.
        var lockedShapes = shapes.FindAll(s => !s.unlocked);
        MonoSingleton<Flurry>.Instance.LogEvent("Shape_Uncloked_Event", new Dictionary<string, string>
        {
            { "Random_Shape_Unlocked", "Total_Shaped_Unlocked" }
        });
        if (lockedShapes.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so the index is 0 to
            // Count-1; UnlockShape can still return null if coins are short.
            var shape = lockedShapes[Random.Range(0, lockedShapes.Count)];
            return UnlockShape(shape);
        }

        return null;
    }

    public void OpenFacebook()
    {
        // Without a connection, only a dialog appears: the page is not opened and no flag is set.
        if (AdsService.SharedInstance().IsInternetConnected() != true)
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (bool r) =>
                {
                
                });
            return;
        }
        MonoSingleton<Flurry>.Instance.LogEvent("Facebook_Event", new Dictionary<string, string>
            {
                { "Facebook_Button_Pressed", " "}
            });
        Application.OpenURL(m_instance.faceBookPage);
        // The first press marks the like and saves at once. The 100-coin gift is left pending if
        // the game-over screen is hidden, or plays now if it is showing.
        if (!userData.likedOnFacebook)
        {
            userData.likedOnFacebook = true;
            SaveGame();
            if (AdHTTPService.SharedInstance().canShowAutoPopup())
            {
                if (!UI.gameOverScreen.isVisible)
                {
                    UI.gameOverScreen.giftPending = true;
                }
                else
                {
                    UI.gameOverScreen.StartGiftAnimation(100);
                }
            }
        }
    }

    /// <summary>
    /// Follows the OpenFacebook flow, using the Twitter page and the followedOnTwitter flag.
    /// </summary>
    public void OpenTwitter()
    {
        if (AdsService.SharedInstance().IsInternetConnected() != true)
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (bool r) =>
                {
                
                });
            return;
        }
        MonoSingleton<Flurry>.Instance.LogEvent("Twitter_Event", new Dictionary<string, string>
            {
                { "Twitter_Button_Pressed", " "}
            });
        Application.OpenURL(m_instance.twitterPage);
        if (!userData.followedOnTwitter)
        {
            userData.followedOnTwitter = true;
            SaveGame();
            if (AdHTTPService.SharedInstance().canShowAutoPopup())
            {
                if (!UI.gameOverScreen.isVisible)
                {
                    UI.gameOverScreen.giftPending = true;
                }
                else
                {
                    UI.gameOverScreen.StartGiftAnimation(100);
                }
            }
        }
    }

    public static void TakeScreenshot()
    {
        // The path is stored before the coroutine starts, but the capture happens only after the
        // end of the frame.
        screenShotPath = Application.persistentDataPath + "/screenshot.png";
        m_instance.StartCoroutine(m_instance.TakingScreenshot());
    }
    private IEnumerator TakingScreenshot()
    {
        Debug.Log("Taking Screen Shots at Game Over!");
        UI.playScreen.pauseButton.gameObject.SetActive(false);
        UI.playScreen.coinText.gameObject.SetActive(false);
        // Waiting for the end of the frame keeps the hidden pause button and coin text out of the
        // captured image.
        yield return new WaitForEndOfFrame();
        if (File.Exists(screenShotPath))
        {
            Debug.Log("Hi");
            File.Delete(screenShotPath);
        }
        Application.CaptureScreenshot("screenshot.png");
        Debug.Log(screenShotPath);
        // Only the coin text comes back here; the pause button comes back with the next play screen.
        UI.playScreen.coinText.gameObject.SetActive(true);
    }

    public static bool HasLockedCharacters()
    {
        var lockedShapes = shapes.FindAll(s => !s.unlocked);
        return lockedShapes.Count > 0;
    }

    /// <summary>
    /// Spends the run's one continue, revives the player and keeps time frozen through the
    /// countdown; Resume, called when the countdown ends, sets the time scale back to 1.
    /// </summary>
    public static void Continue()
    {
        m_instance.m_secondLifeUsed = true;

        onContinue.Invoke();

        UI.playScreen.ShowWithAnimation();
        controller.Ressurect();
        Time.timeScale = 0;
        UI.continueMenu.StartCountDown(Resume, .66f);
    }

    public static void Pause()
    {
        // The event system is turned on while paused so UI input works; Resume sets it back as
        // StartRun does for the mode.
        instance.eventSystem.gameObject.SetActive(true);
        sound.Mute(true);
        Time.timeScale = 0;
    }

    public static void Resume()
    {
        // Input stays on in level mode and is turned off in endless mode; mute returns to the
        // player's setting rather than the forced mute from Pause.
        instance.eventSystem.gameObject.SetActive(!userData.endlessMode);
        sound.Mute(userData.mute);
        Time.timeScale = 1;
        sound.PlaySlide();
    }

    public static void StartRun()
    {
        // Leaving the intro hides the title and mute toggle only once, because isShowingIntro is
        // cleared here.
        m_instance.m_sessionCount++;

        if (controller.isShowingIntro)
        {
            controller.title.gameObject.SetActive(false);
            UI.muteToggle.gameObject.SetActive(false);

            controller.isShowingIntro = false;
        }

        UI.tutorialScreen.elements.playButton.gameObject.SetActive(false);
        controller.isShowingTutorial = false;

        UI.playScreen.ShowWithAnimation();
        UI.tutorialScreen.HideWithAnimation();
        m_instance.m_secondLifeUsed = false;
        onRunStart.Invoke();
        // UI input stays on in level mode and is turned off for endless runs.
        instance.eventSystem.gameObject.SetActive(!userData.endlessMode);
        sound.PlaySlide();

        if (userData.endlessMode)
        {
            UI.attemptsText.text = Local.Localize("TRIES") + '\n' + (userData.endlessAttemptsCount).ToString();
        }
        else
        {
            UI.attemptsText.text = Local.Localize("TRIES") + '\n' + (userData.currentLevelAttempts).ToString();
        }
        SaveGame();
    }

    /// <summary>
    /// Ready once at least 6 hours (24 * 0.25) have passed since the stored time; for example, a
    /// gift taken at 09:00 is ready again at 15:00.
    /// </summary>
    public static bool IsGiftReady()
    {
        DateTime recieved = DateTime.Parse(m_instance.m_userData.lastTimeGiftWasRecieved);
        DateTime time = DateTime.Now;
        return (time - recieved).TotalHours >= (24 * 0.25);
    }

    public static void LoadSave()
    {
        if (PlayerPrefs.HasKey(USER_DATA_PREFS_KEY))
        {
            m_instance.m_userData = JsonUtility.FromJson<UserData>(PlayerPrefs.GetString(USER_DATA_PREFS_KEY));
        }
        else
        {
            m_instance.m_userData = new UserData();
        }

        if (string.IsNullOrEmpty(m_instance.m_userData.lastTimeGiftWasRecieved))
        {
            m_instance.m_userData.lastTimeGiftWasRecieved = (DateTime.Now - new TimeSpan(7, 0, 0)).ToString("o");
        }

        // A save made with a different number of shapes is resized: Array.Resize keeps existing
        // entries, adds false for new ones, and entry 0 is forced true, so the first shape is
        // unlocked after this step.
        if (userData.shapesLockData.Length != shapes.Count)
        {
            Array.Resize(ref userData.shapesLockData, shapes.Count);
            userData.shapesLockData[0] = true;
            SaveGame();
        }
        // Each shape gets its lock state, spawns its player object and learns its index;
        // SetCurrentShape and UnlockShape rely on spawnedPlayer and index being set here.
        for (int i = 0; i < shapes.Count; i++)
        {
            Shape shape = shapes[i];
            shape.unlocked = userData.shapesLockData[i];
            shape.Spawn();
            shape.index = i;
        }

        // daily bonus
        if (string.IsNullOrEmpty(userData.lastTimePlayed))
        {
            userData.lastTimePlayed = DateTime.Now.ToString("o");
        }

        DateTime lastPlayed = DateTime.Parse(userData.lastTimePlayed);

        // A bonus day counts only when the last launch was at least 24 and under 36 hours ago.
        bool dayPassed = (DateTime.Now - lastPlayed).TotalHours >= 24 &&
                         (DateTime.Now - lastPlayed).TotalHours < 36;

        // A streak of 0 means no bonus has been taken yet, so the first day is always offered.
        if (userData.dayPlayedInARow == 0)
        {
            userData.dayPlayedInARow = 0;
            dayPassed = true;
        }

        // After day 7 the streak restarts at 0; if dayPassed holds, the branch below moves it to
        // day 1.
        if (userData.dayPlayedInARow >= 7)
        {
            userData.dayPlayedInARow = 0;
        }
        // A gap of more than one calendar day breaks the streak: it restarts at 1 and no bonus is
        // offered now. For example, last played Monday 20:00 and now Wednesday 09:00 gives a date
        // gap of 2.
        if ((DateTime.Now.Date - lastPlayed.Date).TotalDays > 1)
        {
            userData.dayPlayedInARow = 1;
            LocalNotification.SetUpNotifications(
            string.Format("Your day {0} coins are ready! Enter the game to collect!", userData.dayPlayedInARow+1), 86400);
            dayPassed = false;
        }
        else if (dayPassed)
        {
            // Example: last played Monday 20:00 and now Tuesday 21:00 is 25 hours and a one-day
            // date gap, so the streak rises by one and a reminder for the next day is scheduled
            // 86400 seconds (24 hours) ahead.
            userData.dayPlayedInARow++;
            if (userData.dayPlayedInARow < 7)
            {
                LocalNotification.SetUpNotifications(
                    string.Format("Your day {0} coins are ready! Enter the game to collect!", userData.dayPlayedInARow+1), 86400);
            }
        }
        Debug.Log(string.Format("{0}", dayPassed));

        // The time left is 24 hours minus the time since the last launch, for example 14 hours
        // after a 10-hour gap; it goes negative once more than 24 hours have passed.
        m_instance.weeklyReward.Show(userData.dayPlayedInARow, dayPassed, new TimeSpan(24, 0, 0) - (DateTime.Now - lastPlayed));
        // At the end of a 7-day streak, the reminder names day 1.
        if (userData.dayPlayedInARow >= 7)
        {
            LocalNotification.SetUpNotifications(
            string.Format("Your day {0} coins are ready! Enter the game to collect!", 1), 86400);
        }
        // The launch time is written last, so the next launch measures from this one.
        userData.lastTimePlayed = DateTime.Now.ToString("o");
        SaveGame();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public static Shape UnlockShape(Shape shape)
    {
        // Checks against the spawned player's cost. On success, the selector cell, the lock array
        // and the balance are updated and saved; otherwise the purchase screen opens and null is
        // returned.
        if (coins >= shape.spawnedPlayer.cost)
        {
            shape.unlocked = true;
            UI.shapeSelector.UpdateCell(shape.index);

            userData.shapesLockData[shape.index] = true;

            coins -= shape.spawnedPlayer.cost;
            SaveGame();

            return shape;
        }
        UI.iapScreen.ShowWithAnimation ();

        return null;
    }

    public static void KillPlayer()
    {
        // Input is turned back on so the continue or game-over UI can be used.
        instance.eventSystem.gameObject.SetActive(true);
        userData.gamesPlayed++;
        // A continue is offered once per run: in endless mode when the score is at least 3, in
        // level mode when the level index is above 3 and exceeds the score by 3 or more (for
        // example, level 10 with score 5). Offering it returns early, so onGameOver and the ad
        // counter wait for the real end.
        if (!instance.m_secondLifeUsed)
            if ((userData.endlessMode && score >= 3) || (!userData.endlessMode && controller.currentLevel.index - score >= 3 && controller.currentLevel.index > 3))
            {
                instance.m_secondLifeUsed = true;
                UI.playScreen.HideWithAnimation();
                UI.continueMenu.ShowWithAnimation();
                return;
            }
        // The game over counts toward the ad service's interstitial counter before the listeners
        // run.
        AdsService.SharedInstance().intercount++;
        onGameOver.Invoke();
    }

    void OnApplicationPause(bool pause)
    {
        // Sending the app to the background opens the pause screen only during a live run, not in
        // the intro, in the tutorial or after death.
        if (pause && controller.active && !controller.player.dead && !controller.isShowingIntro && !controller.isShowingTutorial)
        {
            UI.playScreen.OnPausePressed();
        }
    }

    public static void SetCurrentShape(Shape shape)
    {
        // Choosing the shape that is already active does nothing: no analytics event and no save.
        if (controller.player == shape.spawnedPlayer)
        {
            return;
        }
        if (controller.player != null)
        {
            controller.player.gameObject.SetActive(false);
        }
        MonoSingleton<Flurry>.Instance.LogEvent("Shape_Selected_Event", new Dictionary<string, string>
        {
            { "Selected_Shape", " " }
        });
        shape.spawnedPlayer.gameObject.SetActive(true);
        controller.player = shape.spawnedPlayer;
        // The chosen index is saved, so Awake restores this shape on the next launch.
        userData.currentShape = shape.index;
        SaveGame();
    }

    /// <summary>
    /// Unlocks the shape.
    /// </summary>
    /// <returns>The unlocked shape, or <c>null</c> if it could not be unlocked.</returns>
    /// <param name="index">Index.</param>
    public static Shape UnlockShape(int index)
    {
        var shape = shapes[index];

        return UnlockShape(shape);
    }

    public static bool IsShapeLocked(Shape shape)
    {
        // FindIndex compares by reference; a shape not in the list gives -1, which the array
        // lookup rejects with an exception.
        int index = shapes.FindIndex(s => s == shape);

        return IsShapeLocked(index);
    }

    public static bool IsShapeLocked(int index)
    {
        // Returns the raw entry of shapesLockData, which UnlockShape sets to true when a shape is
        // bought.
        return userData.shapesLockData[index];
    }

    public static void ScoreNewRecord(int record)
    {
        MonoSingleton<Flurry>.Instance.LogEvent("NewRecord_Event", new Dictionary<string, string>
            {
                { "New_Record_Scored", " " }
            });
        // Listeners are invoked before highscore is overwritten, so they can still read the
        // previous best from userData.
        onNewRecord.Invoke(record);
        userData.highscore = record;
        SaveGame();
    }

    public static void IncrementAttempts()
    {
        // Endless runs count only endlessAttemptsCount; level runs count both the total and the
        // current level's attempts, and achievements get the matching total.
        if (userData.endlessMode)
        {
            userData.endlessAttemptsCount++;
            MonoSingleton<Flurry>.Instance.LogEvent("Attempts_Event", new Dictionary<string, string>
            {
                { "Endless_Attempts_Count_Changed", " " }
            });
            m_instance.m_achievementsManager.ReportAttempts(userData.endlessAttemptsCount);
        }
        else
        {
            userData.attemptsCount++;
            userData.currentLevelAttempts++;
            MonoSingleton<Flurry>.Instance.LogEvent("Attempts_Event", new Dictionary<string, string>
            {
                { "Total_Level_Attempts_Count_Changed", " " }
            });
            MonoSingleton<Flurry>.Instance.LogEvent("Attempts_Event", new Dictionary<string, string>
            {
                { "Current_Level_Attempts_Count_Changed", "Level_" + userData.currentLevel }
            });
            m_instance.m_achievementsManager.ReportAttempts(userData.attemptsCount);
        }
    }

    public static void IncrementLevel()
    {
        MonoSingleton<Flurry>.Instance.LogEvent("Level_Event", new Dictionary<string, string>
        {
            { "Level_Changed", "Level_" + userData.currentLevel }
        });
        // Reports userData.currentLevel as it stands to the achievement manager, after logging it
        // to analytics.
        m_instance.m_achievementsManager.ReportLevel(userData.currentLevel);
    }

    public static void SaveGame()
    {
        // The whole UserData is written as one JSON string and flushed with PlayerPrefs.Save right
        // away, rather than waiting for the app to quit.
        PlayerPrefs.SetString(USER_DATA_PREFS_KEY, JsonUtility.ToJson(m_instance.m_userData));
        PlayerPrefs.Save();
    }
}

/*
 * Drives the menu and in-game UI. Init wires tap sounds, game events and button listeners,
 * initializes the screens, hides the overlays, and restores the saved shadow, mute and mode
 * settings. Mode switches and play requests go through FadeOut, which covers the screen with
 * fadeImage, runs a callback while it is opaque, then uncovers it. Game events drive the screen
 * swaps: a run start shows the play screen, and a game over records an attempt, saves and shows
 * the game-over screen.
 */
using DynamicUI;
using HandyUtilities;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Analytics;
using System.Collections.Generic;

public class UIManager : MonoBehaviour
{
    #region SERIALIZABLE FIELDS
    #region Screens
    public ShapeSelector shapeSelector;
	public GameOverScreen gameOverScreen;
	public SettingsScreen settings;
	public PlayScreen playScreen;
    public ContinueMenu continueMenu;
    public TutorialScreen tutorialScreen;
    #endregion

    #region Mute Toggle
    public DUIToggle muteToggle;
    #endregion

    #region IAP Screen
    public IAPScreen iapScreen;
    #endregion

    public Button playButton;
    public Button endlessModeyButton;
    public Button levelModeButton;
    public Image fadeImage;
    public DUIToggle shadowsToggle;
    public Button endlessButton;
    #endregion

    public GameObject startPanel;
    public GameObject modeBG;
    public Text modeName;
    public Text introModeText;
    public Text attemptsText;

    public string[] positiveMessages;
    public string[] negativeMessages;
    public string[] endlessPositiveMessages;
    public string[] endlessNegativeMessages;

    #region INIT
    /// <summary>
    /// Must run before any handler below. FindObjectsOfType returns only active objects, so buttons
    /// and toggles that are inactive at this moment get no tap sound.
    /// </summary>
    public void Init ()
    {
        // Switchs
        Button[] switchs = FindObjectsOfType<Button>();
        foreach (Button s in switchs)
        {
            s.onClick.AddListener(() =>
            {
                Game.sound.Play(Game.sound.buttonTap);
            });
        }

        DUIToggle[] toggles = FindObjectsOfType<DUIToggle>();
        foreach (DUIToggle t in toggles)
        {
            t.onClick.AddListener(() =>
            {
                Game.sound.Play(Game.sound.buttonTap);
            });
        }

        // Event listeners
        Game.onGameOver.AddListener(OnGameOver);
        Game.onGameLoaded.AddListener(OnGameLoaded);
        
		playButton.onClick.AddListener (OnPlayPressed);

		Game.onRunStart.AddListener (OnRunStarted);
		
		muteToggle.onToggleChange.AddListener (OnMutePressed);

        // Init ui screens and overlays
        settings.Init ();
		
		shapeSelector.Init ();
		playScreen.Init ();
        tutorialScreen.Init();
        gameOverScreen.Init ();
		iapScreen.Init ();
		muteToggle.Init ();
        continueMenu.Init();

        // Every screen is initialized before any is hidden, and only the overlays are hidden; the
        // play screen and shape selector are left as they are.
        continueMenu.Hide();
        gameOverScreen.Hide ();
		settings.Hide ();
        tutorialScreen.Hide();
		iapScreen.Hide ();

        shadowsToggle.Init();
        // The shadows listener is attached after this assignment, so the saved value is handed to
        // OnShadowsToggleChanged directly.
        shadowsToggle.isOn = Game.userData.useShadows;
        OnShadowsToggleChanged(Game.userData.useShadows);

        muteToggle.isOn = Game.userData.mute;

        // fadeImage starts out covering the scene. It fades out over 0.2 s, and the Invoke
        // switches it off once that fade ends.
        fadeImage.CrossFadeAlpha(0f, 0.2f, true);
        Invoke("DisableFadeImage", 0.2f);

        shadowsToggle.onToggleChange.AddListener(OnShadowsToggleChanged);
        endlessButton.onClick.AddListener(OnEndlessToggleChanged);

        // Endless mode shows the localized "BEST" label with the highscore, and level mode shows
        // the localized "LEVEL" label with the current level number.
        introModeText.text = Game.userData.endlessMode ? Local.Localize("ENDLESS MODE") : Local.Localize("LEVEL MODE");
        playScreen.levelText.text = Game.userData.endlessMode ? Local.Localize("BEST") + " " + Game.userData.highscore.ToString() : Local.Localize("LEVEL") + " " + Game.userData.currentLevel.ToString();

        endlessModeyButton.onClick.AddListener(OnEndlessModePressed);
        levelModeButton.onClick.AddListener(OnLevelModePressed);

        modeBG.SetActive(false);
    }
    #endregion

    #region PUBLIC
    /// <summary>
    /// Flips and saves the mode at once, but the texts change only after the 0.5 s fade-in, while
    /// fadeImage fully covers the screen.
    /// </summary>
    void OnEndlessToggleChanged()
    {
        Game.userData.endlessMode = !Game.userData.endlessMode;
        Game.SaveGame();
        FadeOut(() =>
        {
            introModeText.text = Game.userData.endlessMode ? Local.Localize("ENDLESS MODE") : Local.Localize("LEVEL MODE");
            playScreen.levelText.text = Game.userData.endlessMode ? Local.Localize("BEST") + " " + Game.userData.highscore.ToString() : Local.Localize("LEVEL") + " " + Game.userData.currentLevel.ToString();

        }, .5f, 0f);
    }

    void DisableFadeImage()
    {
        fadeImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// StopAllCoroutines stops every coroutine on this component, so starting a new fade cancels a
    /// running one.
    /// </summary>
    public void FadeOut(Action action, float duration, float delay)
    {
        StopAllCoroutines();

        StartCoroutine(FadingOut(action, duration, delay));
    }


    /// <summary>
    /// Snaps the image transparent, waits delay, fades it in over duration, runs action at full
    /// cover, then fades it out and disables it. The total time is delay plus twice duration, e.g.
    /// 0 + 2 × 0.2 = 0.4 s for StartGame.
    /// </summary>
    private IEnumerator FadingOut(Action action, float duration, float delay)
    {
        fadeImage.CrossFadeAlpha(0, 0f, true);

        yield return new WaitForSeconds(delay);

        fadeImage.gameObject.SetActive(true);
        fadeImage.CrossFadeAlpha(1, duration, true);

        yield return new WaitForSeconds(duration);

        action();

        fadeImage.CrossFadeAlpha(0, duration, true);
        yield return new WaitForSeconds(duration);
        fadeImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Saves on every change. FindObjectOfType takes the first active Light it finds, so only that
    /// light switches between hard shadows and none.
    /// </summary>
    void OnShadowsToggleChanged(bool enabled)
    {
        Game.userData.useShadows = enabled;
        Game.SaveGame();
        FindObjectOfType<Light>().shadows = enabled ? LightShadows.Hard : LightShadows.None;
    }

    void StartGame()
    {
        FadeOut(StartRunFromIntro, .2f, 0);
    }

    /// <summary>
    /// Both mode buttons log a menu event and set the mode, then follow the play button's path.
    /// </summary>
    void OnEndlessModePressed()
    {
        MonoSingleton<Flurry>.Instance.LogEvent("Menu_Screen", new Dictionary<string, string>() { { "Endless_Button_Pressed", string.Empty } });
        Game.userData.endlessMode = true;
        OnPlayPressed();
    }

    void OnLevelModePressed()
    {
        MonoSingleton<Flurry>.Instance.LogEvent("Menu_Screen", new Dictionary<string, string>() { { "Level_Button_Pressed", string.Empty } });
        Game.userData.endlessMode = false;
        OnPlayPressed();
    }

    /// <summary>
    /// Shows the mode background and refreshes the game-over texts before the 0.2 s fade, whose
    /// peak calls StartRunFromIntro.
    /// </summary>
    void OnPlayPressed()
    {
        modeBG.SetActive(true);
        Game.UI.gameOverScreen.SetTexts();
        StartGame();
	}

	/// <summary>
	/// Runs while the screen is covered, so hiding the start panel and play button is not seen
	/// before Game.StartRun.
	/// </summary>
	void StartRunFromIntro()
	{
		startPanel.SetActive (false);
        playButton.gameObject.SetActive(false);

        Game.StartRun ();
	}

    #region EVENTS
    /// <summary>
    /// Mirrors the new state onto the game-over and settings mute toggles, applies it to the sound
    /// system, then saves.
    /// </summary>
    void OnMutePressed (bool mute)
	{
        MonoSingleton<Flurry>.Instance.LogEvent("Menu_Screen", new Dictionary<string, string>() { { "Mute_Button_Pressed", string.Empty } });
        Game.userData.mute = mute;
		gameOverScreen.elements.muteToggle.SetStateImmediatedly (mute);
		settings.muteToggle.SetStateImmediatedly (mute);
        Game.sound.Mute (mute);
		Game.SaveGame ();
	}

	void OnGameLoaded ()
	{
		
	}

    void OnRunStarted ()
	{
		gameOverScreen.HideWithAnimation ();
		playScreen.ShowWithAnimation ();
	}
	
	/// <summary>
	/// The attempt is counted and saved before the game-over screen appears.
	/// </summary>
	void OnGameOver ()
	{        
        Game.IncrementAttempts();

        Game.SaveGame();

        ShowGameOverScreen();
    }
    #endregion

    void ShowGameOverScreen ()
	{

        gameOverScreen.ShowWithAnimation();
        playScreen.HideWithAnimation ();
	}
    #endregion
}

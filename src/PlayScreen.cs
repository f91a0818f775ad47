/*
 * In-game HUD panel for score, coins, level, tips and the pause and resume flow. Init wires the
 * pause, resume and tap-to-play handlers and hides the fading texts at once; Show brings the HUD
 * back and shows the tip for two seconds. Pausing swaps the pause button for a bobbing resume
 * button, and resuming runs a three-step countdown before the game continues. Timed steps use
 * Invoke with method names as strings, so renaming those methods silently stops them.
 */
using UnityEngine;
using System.Collections;
using DynamicUI;
using UnityEngine.UI;
using HandyUtilities;

public class PlayScreen : DUIPanel {
    public Text scoreText;
    public Text coinText;
    public Text tipText;
    public Text levelText;
    public Text countDown;
    public Text tapToPlay;
    public Text messageText;
    public Text attemptTxt;
    public Image circle;

    public Button resumeButton;
    public DUIButton pauseButton;
    public Raycaster tapToPlayButton;

    public CurvedAnimation resumeButtonAnimation;
    float resumeButtonYpos;

    public GameObject scoreCircle;

	// Use this for initialization
	public override void Init () {
        base.Init();
        coinText.text = Game.userData.coins.ToString();
        pauseButton.onClick.AddListener(OnPausePressed);
        resumeButton.onClick.AddListener(OnResume);
        // A zero-length fade sets alpha to 0 immediately, so later CrossFadeAlpha calls fade the
        // text in from invisible.
        tipText.CrossFadeAlpha(0f, 0f, true);
        countDown.gameObject.SetActive(false);
        resumeButtonYpos = resumeButton.image.rectTransform.localPosition.y;
        tapToPlayButton.onPointerDown.AddListener(OnTapToPlayPressed);

        tapToPlay.CrossFadeAlpha(0, 0, true);
        tapToPlayButton.gameObject.SetActive(false);
        messageText.gameObject.SetActive(false);
        messageText.CrossFadeAlpha(0f, 0f, true);
    }

    public void OnPausePressed()
    {
        Game.Pause();
        resumeButton.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// With a duration of 1: the text fades in over 0.4 s, HideMessageText at 1 s starts a 0.4 s
    /// fade out, and the object is disabled at 1.4 s.
    /// </summary>
    public void ShowMessage(string msg,float duration=1f)
    {
        messageText.text = msg;
        messageText.gameObject.SetActive(true);
        messageText.CrossFadeAlpha(1f, 0.4f, true);

        Invoke("HideMessageText", duration);
    }

    void HideMessageText()
    {
        messageText.CrossFadeAlpha(0f, 0.4f, true);
        Invoke("DisableMessageText", 0.4f);
    }

    public void DisableMessageText()
    {
        messageText.gameObject.SetActive(false);
    }

    public override void Show()
    {
        coinText.gameObject.SetActive(true);
        levelText.gameObject.SetActive(true);
        attemptTxt.gameObject.SetActive(true);
        pauseButton.gameObject.SetActive(true);
        base.Show();
        resumeButton.gameObject.SetActive(false);
        tipText.CrossFadeAlpha(1f, 0.3f, true);

        Invoke("HideTipText", 2f);
    }

    public void SetLevelText()
    {
        // Endless mode shows "BEST" and the high score, otherwise "LEVEL" and the current level;
        // Local.Localize uppercases the word by default.
        levelText.text = (Game.userData.endlessMode ? Local.Localize("BEST") + " " + Game.userData.highscore.ToString() : Local.Localize("LEVEL") + " " + Game.userData.currentLevel.ToString());
    }

    void OnTapToPlayPressed()
    {
        Game.sound.Play(Game.sound.buttonTap, 1f);
        tapToPlay.CrossFadeAlpha(0f, 0f, true);
        tapToPlayButton.gameObject.SetActive(false);
        Game.controller.active = true;
        Game.sound.PlaySlide();
        // Turning off the event system stops further UI input once play starts.
        Game.instance.eventSystem.gameObject.SetActive(false);
    }

    public void ShowTapToPlayButton()
    {
        tapToPlayButton.gameObject.SetActive(true);
        tapToPlay.CrossFadeAlpha(1f, 0.5f, true);
    }

    void Update()
    {
        if (resumeButton.gameObject.activeSelf)
        {
            // Unscaled delta time keeps the resume button animating regardless of Time.timeScale.
            float t = resumeButtonAnimation.Evaluate(Time.unscaledDeltaTime);
            resumeButton.image.rectTransform.localPosition = resumeButton.image.rectTransform.localPosition.SetY(resumeButtonYpos + t);
        }
    }

    void HideTipText()
    {
        tipText.CrossFadeAlpha(0f, 0.3f, true);
    }

    IEnumerator CountDown()
    {
        countDown.gameObject.SetActive(true);

        int count = 3;
        while (count > 0)
        {
            countDown.text = count.ToString();
            count--;
            // Realtime waits ignore Time.timeScale; the digits 3, 2 and 1 each show for 0.5 s, so
            // play resumes 1.5 s after resume is pressed.
            yield return new WaitForSecondsRealtime(.5f);
        }

        Game.Resume();
        countDown.gameObject.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        // Both jump flags are set to false before JumpIfNeeded runs, so it starts from a
        // non-jumping state.
        Game.controller.isJumping = Game.controller.waitingForJumpAgain = false ;
        Game.controller.JumpIfNeeded();
    }

    void OnResume()
    {
        resumeButton.gameObject.SetActive(false);
        StartCoroutine(CountDown());
    }
}

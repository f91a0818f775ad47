/*
 * Offers the player a second chance after losing: watch a rewarded video, pay coins, or cancel. A
 * three-second Timer starts with Show and ends in game over unless a choice stops the panel's
 * coroutines first. Paying continues the game at once. Watching hands off to AdsService, which
 * calls OnVideoWatchedSuccessfully once the reward is granted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DynamicUI;
using HandyUtilities;
using Analytics;

public class ContinueMenu : DUIPanel
{
    public int ressurectionPrice = 20;

    public Text payCoinsText;
    public Text timerText;
    public Text countDownText;

    public Button watchVideoButton;
    public Button cancelButton;
    public Button payCoinsButton;

    private float buttonXpos;

    public override void Init()
    {
        base.Init();
        AddListeners();
        payCoinsText.text = ressurectionPrice.ToString();
        buttonXpos = payCoinsButton.image.rectTransform.anchoredPosition.x;
    }

    public void AddListeners()
    {
        watchVideoButton.onClick.AddListener(OnWatchVideoPressed);
        cancelButton.onClick.AddListener(OnCancelPressed);
        payCoinsButton.onClick.AddListener(OnPayCoinsPressed);
    }

    void OnWatchVideoPressed()
    {
        MonoSingleton<Flurry>.Instance.LogEvent("Video_Ad_Event", new Dictionary<string, string>() { { "Watch_Video_Ad_Pressed", "From_Continue_Screen" } });
        if (!AdsService.SharedInstance().IsInternetConnected())
        {

            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", delegate (bool r) { });
            return;
        }
        // Returns true only if some network started an ad. Otherwise the panel stays open and the
        // timer keeps running.
        bool available = AdsService.SharedInstance().PlayVideoWithBackup(AdsService.CONTINUE_REWARD, true);
        Debug.Log("available on reward ad :" + available);
        if (available)
        {
            StopAllCoroutines();
            HideWithAnimation();
        }
    }

    public void OnVideoWatchedSuccessfully()
    {
        Debug.Log("Inside OnVideoWatchedSuccessfully of continue menu");
        Game.Continue();
    }

    public void OnPayCompleted()
    {
        StopAllCoroutines();
        HideWithAnimation();
        Debug.Log("Inside OnVideoWatchedSuccessfully of continue menu");
        Game.Continue();

    }

    /// <summary>
    /// Running the countdown on the parent canvas keeps it alive through this panel's
    /// StopAllCoroutines calls. With the defaults it shows 3, 2, 1 for 0.66 s each, about 2 s of
    /// real time, and then calls action.
    /// </summary>
    public void StartCountDown(System.Action action, float speed = 0.66f)
    {
        parentCanvas.StartCoroutine(Countdown(3, action, speed));
    }

    void OnPayCoinsPressed()
    {
        MonoSingleton<Flurry>.Instance.LogEvent("On_Pay_Coins_Event", new Dictionary<string, string>() { { "20Coins_Pressed", "From_Continue_Screen" } });
        // The button is shown only when the balance covers the price (RearrangeButtons).
        Game.coins -= ressurectionPrice;
        OnPayCompleted();
    }


    /// <summary>
    /// Counts in unscaled time, so it keeps running even when the game's time scale is zero.
    /// </summary>
    System.Collections.IEnumerator Countdown(int secs, System.Action onFinish, float stepDuration = 0.33f)
    {
        countDownText.gameObject.SetActive(true);
        while (secs > 0)
        {
            countDownText.text = secs.ToString();
            secs--;
            yield return new WaitForSecondsRealtime(stepDuration);
        }
        countDownText.gameObject.SetActive(false);
        onFinish();
    }

    public void OnCancelPressed()
    {
        StopAllCoroutines();
        HideWithAnimation();
        Game.onGameOver.Invoke();
    }

    void RearrangeButtons()
    {
        payCoinsButton.gameObject.SetActive(Game.coins >= ressurectionPrice);
    }

    /// <summary>
    /// Button visibility is set before the panel appears.
    /// </summary>
    public override void Show()
    {
        RearrangeButtons();
        base.Show();

        StartCoroutine(Timer());
    }

    /// <summary>
    /// Uses scaled time: it shows 3, 2, 1 one second apart and then cancels into game over.
    /// </summary>
    System.Collections.IEnumerator Timer()
    {
        int t = 3;
        for (int i = 0; i < 3; i++)
        {
            timerText.text = t.ToString();
            t--;
            yield return new WaitForSeconds(1);
        }
        OnCancelPressed();
    }
}

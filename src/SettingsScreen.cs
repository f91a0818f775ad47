/*
 * Settings panel whose Init wires its buttons and mute toggle to handlers. The mute handler saves
 * the choice, mirrors it on the game-over screen's toggle and mutes the sound. Back swaps this
 * panel for the game-over screen, restore goes to the purchaser, and the remaining buttons open
 * external pages. Every link handler checks for a connection first and shows a one-button dialog
 * instead when offline.
 */
using DynamicUI;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SettingsScreen : DUIPanel
{
    /// <summary>
    /// Serialized group of the buttons that Init hooks up. Only getters are exposed, so the
    /// references come from serialized data.
    /// </summary>
    [Serializable]
    public class Elements
    {
        [SerializeField] Button m_facebookButton;
        [SerializeField] Button m_twitterButton;
        [SerializeField] Button m_restoreButton;
        [SerializeField] Button m_pelnodorButton;
        [SerializeField] Button m_backButton;

        public Button facebookButton
        {
            get { return m_facebookButton; }
        }

        public Button pelnodorButton
        {
            get { return m_pelnodorButton; }
        }

        public Button backButton
        {
            get { return m_backButton; }
        }

        public Button twitterButton
        {
            get { return m_twitterButton; }
        }

        public Button restoreButton
        {
            get { return m_restoreButton; }
        }
    }

    public DUIToggle muteToggle;
    public Button facebookButton;
    public Button twitterButton;
    [SerializeField] Elements m_elements;

    public Elements elements
    {
        get { return m_elements; }
    }

    /// <summary>
    /// Listeners are added only here, and each call adds them again, so calling Init twice would
    /// run every handler twice per click. The toggle starts from the saved mute value.
    /// </summary>
    public override void Init(DUICanvas canvas)
    {
        base.Init(canvas);
        muteToggle.Init();
        muteToggle.SetStateImmediatedly(Game.userData.mute);
        elements.restoreButton.onClick.AddListener(OnRestorePressed);
        elements.backButton.onClick.AddListener(OnBackPressed);
        elements.pelnodorButton.onClick.AddListener(OnPELNODORPressed);
        elements.facebookButton.onClick.AddListener(OnFBPressed);
        elements.twitterButton.onClick.AddListener(OnTwitterPressed);

        muteToggle.onToggleChange.AddListener(OnMuteToggle);
    }

    void Start()
    {
    }

    /// <summary>
    /// Sets the game-over screen's toggle directly so both panels show the same state. Then saves
    /// so the setting persists.
    /// </summary>
    void OnMuteToggle(bool mute)
    {
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Mute_Event", new System.Collections.Generic.Dictionary<string, string> { { "Sound_Button_Pressed", "From_Settings_Screen" } });
        Game.userData.mute = mute;
        Game.UI.gameOverScreen.elements.muteToggle.SetStateImmediatedly(mute);
        Game.sound.Mute(mute);
        Game.SaveGame();
    }

    /// <summary>
    /// Hides this panel and shows the game-over screen, both with animation.
    /// </summary>
    void OnBackPressed()
    {
        HideWithAnimation();
        Game.UI.gameOverScreen.ShowWithAnimation();
    }

    /// <summary>
    /// This is the pattern of every link handler below. When offline, it labels the dialog buttons,
    /// shows a message with an empty callback, and returns before logging the analytics event or
    /// opening the page. So analytics only counts presses made while online.
    /// </summary>
    void OnTwitterPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "Twitter_Button_Pressed", string.Empty } });
        Application.OpenURL("https://twitter.com/examplepublisher");
    }

    void OnFBPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "Facebook_Button_Pressed", string.Empty } });
        Application.OpenURL("https://www.facebook.com/examplepublisher");
    }

    void OnPELNODORPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "PELNODOR_Button_Pressed", string.Empty } });
        Application.OpenURL("http://www.publisher.example");
    }

    /// <summary>
    /// Public, like the two handlers after it, and not registered in Init. Otherwise it follows the
    /// same offline check, analytics event and page opening.
    /// </summary>
    public void OnNanoTwitterPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "Nano_Twitter_Button_Pressed", string.Empty } });
        Application.OpenURL("https://twitter.com/exampledeveloper");
    }

    public void OnNanoFBPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "Nano_Facebook_Button_Pressed", string.Empty } });
        Application.OpenURL("https://www.facebook.com/exampledeveloper");
    }

    public void OnNanoPressed()
    {
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Settings_Screen", new System.Collections.Generic.Dictionary<string, string> { { "Nano_Button_Pressed", string.Empty } });
        Application.OpenURL("http://www.developer.example");
    }

    /// <summary>
    /// Calls the purchaser directly. Purchaser.RestorePurchases stops the store loading indicator
    /// and returns when the store is not initialized, or when the platform is not iPhone or macOS.
    /// </summary>
    void OnRestorePressed()
    {
        Game.purchaser.RestorePurchases();
    }
}

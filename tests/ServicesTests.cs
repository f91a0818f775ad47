/*
 * Drives the game's settings, purchases, ad networks and localization end to end through Play
 * sessions, judging the game by the tagged lines it prints, such as [Dialog], [OpenURL],
 * [Purchase] and [Ad], and by user data, coins, toggles and PlayerPrefs. Most tests first reach
 * the game-over screen with DeathRuns.GameOver and then click buttons by name. Several tests set
 * statics (the store's paysForTests and each network's fill) and put them back in finally blocks,
 * because statics outlive a session and would otherwise reach the tests that follow. A new Play on
 * the same data folder checks what was saved.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Purchasing = UnityEngine.Purchasing.StandardPurchasingModule;

// Settings, purchases, ads and localization and the rules they rest on.
public class ServicesTests
{
    /// <summary>
    /// Counts the regex matches of pattern in text; the patterns below escape their brackets, since
    /// an unescaped [Ad] would be read as a character class.
    /// </summary>
    static int Count(string text, string pattern) => Regex.Matches(text, pattern).Count;

    /// <summary>
    /// True when every AudioSource on the main camera is muted; with no sources at all, All also
    /// returns true.
    /// </summary>
    static bool AllMuted() => Camera.main.GetComponents<AudioSource>().All(s => s.mute);

    [Fact]
    public void SettingsKeepMuteInSyncOpenTheLinksRestoreAndGoBack()
    {
        using var play = new Play();
        // Mute is switched from the start menu, and the asserts that follow check that the
        // settings and game-over toggles both mirror it and that the audio itself is muted.
        play.Do("wait 1", "click MuteToggle");
        Assert.True(Game.userData.mute);
        Assert.True(Game.UI.settings.muteToggle.isOn);
        Assert.True(Game.UI.gameOverScreen.elements.muteToggle.isOn);
        Assert.True(AllMuted());

        // Settings opens from the game-over screen and hides it; BackButton further down brings it
        // back.
        DeathRuns.GameOver(play);
        string state = play.Do("click SettingsButton", "wait 1", "state");
        Assert.Contains("panel SettingsScreen", state);
        Assert.DoesNotContain("panel GameOverScreen", state);
        // Switching mute in settings updates user data and the game-over toggle too, so the sync
        // runs from each screen.
        play.Do("click SettingsMuteToggle");
        Assert.False(Game.userData.mute);
        Assert.False(Game.UI.gameOverScreen.elements.muteToggle.isOn);
        Assert.False(AllMuted());

        // Each of the six buttons prints one [OpenURL] line, and each target is then matched with
        // Contains.
        string links = play.Do("click SettingsFacebookButton", "click SettingsTwitterButton", "click PublisherButton",
            "click DeveloperFacebookButton", "click DeveloperTwitterButton", "click DeveloperButton");
        Assert.Contains("[OpenURL] https://www.facebook.com/examplepublisher", links);
        Assert.Contains("[OpenURL] https://twitter.com/examplepublisher", links);
        Assert.Contains("[OpenURL] http://www.publisher.example", links);
        Assert.Contains("[OpenURL] https://www.facebook.com/exampledeveloper", links);
        Assert.Contains("[OpenURL] https://twitter.com/exampledeveloper", links);
        Assert.Contains("[OpenURL] http://www.developer.example", links);

        // Offline the links only tell the player to check the connection.
        string offline = play.Do("offline", "click SettingsFacebookButton", "click DeveloperButton", "online");
        // One dialog per offline click: two clicks give exactly 2 matches and no URL is opened.
        Assert.Equal(2, Count(offline, @"\[Dialog\] Please check your internet connection!"));
        Assert.DoesNotContain("[OpenURL]", offline);

        // Google Play restores by itself; the button asks the store, which says so.
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", play.Do("click RestoreButton"));

        // Back returns to the screen settings was opened from; muting there again must reach the
        // settings toggle and the audio.
        state = play.Do("click BackButton", "wait 1", "state");
        Assert.Contains("panel GameOverScreen", state);
        Assert.DoesNotContain("panel SettingsScreen", state);
        play.Do("click GameOverMuteToggle");
        Assert.True(Game.userData.mute);
        Assert.True(Game.UI.settings.muteToggle.isOn);
        Assert.True(AllMuted());

        // The restarted session reads the saved mute and applies it to the audio at once.
        using var restart = new Play(play.data);
        Assert.True(Game.userData.mute);
        Assert.True(AllMuted());
    }

    [Fact]
    public void PurchasesAreUnpaidUnlessTheStorePays()
    {
        using var play = new Play();
        DeathRuns.GameOver(play);
        // Too few coins for a locked shape opens the shop.
        play.Do("drag ShapeSelector -300", "wait 1", "click UnlockButton", "wait 1");
        Assert.True(Game.UI.iapScreen.isVisible);

        string unpaid = play.Do("click BuyCoinsButton", "click BuyRemoveAdsButton", "click RemoveAdsButton", "wait 1");
        // All three purchase attempts print a not-paid line while the store does not pay.
        Assert.Equal(3, Count(unpaid, @"\[Purchase\] .* not paid"));
        // Coins stay at 30 and remove-ads stays off both in user data and in the PlayerPrefs key,
        // so nothing unpaid is credited.
        Assert.Equal(30, Game.coins);
        Assert.False(Game.userData.adsRemoved);
        Assert.Equal(0, PlayerPrefs.GetInt("removeads"));
        Assert.True(Game.UI.gameOverScreen.elements.removeAdsButton.gameObject.activeSelf);

        // Restore on the shop: Google Play restores by itself, so nothing comes back here.
        string restore = play.Do("click RestorePurchasesButton");
        // The restore attempt is recorded in restoreCheck even though the store reports failure,
        // and purchasesRestored stays false.
        Assert.True(Game.instance.restoreCheck);
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform", restore);
        Assert.False(Game.userData.purchasesRestored);

        try
        {
            // With paysForTests the store completes purchases: the coin pack raises 30 to 1030 and
            // remove-ads hides the game-over button.
            Purchasing.paysForTests = true;
            string paid = play.Do("click BuyCoinsButton", "click DialogOKButton", "click RemoveAdsButton", "wait 1");
            Assert.Contains("[Purchase] coins1000 paid", paid);
            Assert.Contains("[Dialog] CONGRATULATIONS! ADS REMOVED", paid);
        }
        finally
        {
            // Reset in finally so a failing assert cannot leave the store paying for later tests.
            Purchasing.paysForTests = false;
        }
        Assert.Equal(1030, Game.coins);
        Assert.True(Game.userData.adsRemoved);
        Assert.Equal(1, PlayerPrefs.GetInt("removeads"));
        Assert.False(Game.UI.gameOverScreen.elements.removeAdsButton.gameObject.activeSelf);

        // Coins and the remove-ads flag come back from the save.
        using var restart = new Play(play.data);
        Assert.Equal(1030, Game.coins);
        Assert.True(Game.userData.adsRemoved);
    }

    [Fact]
    public void AdsShowInterstitialRewardedVideoAndBannerAndTellWhenOffline()
    {
        using var play = new Play();
        DeathRuns.GameOver(play);
        // Matches an interstitial shown by any network.
        string shown = @"\[Ad\] .*interstitial .*shown";
        Assert.Equal(0, Count(play.output, shown));
        // Offline the rewarded video asks for a connection.
        string offline = play.Do("offline", "click EarnButton", "online");
        Assert.Contains("[Dialog] Please check your internet connection!", offline);
        Assert.DoesNotContain("[Ad]", offline);

        // The rewarded video pays 100 coins.
        string video = play.Do("click EarnButton", "wait 4");
        Assert.Contains("[Ad] AdMob rewarded ad", video);
        // The rewarded video adds 100 to the 30 coins: 130.
        Assert.Equal(130, Game.coins);

        // The first game over showed no interstitial, the second does; offline the fourth does not.
        Assert.Equal(1, Count(play.Do("click GameOverPlayButton", "wait 8"), shown));
        offline = play.Do("offline", "click GameOverPlayButton", "wait 8", "click GameOverPlayButton", "wait 8", "online");
        Assert.Equal(4, Game.userData.endlessAttemptsCount);
        Assert.DoesNotContain("[Ad]", offline);

        // Banner calls: created at the top, moved to the bottom, hidden, destroyed.
        AdsService ads = AdsService.SharedInstance();
        // The banner methods are called directly rather than through a button, so their output is
        // cut from the log length taken just before.
        int from = play.output.Length;
        ads.ShowAdmobBannerAtTop();
        ads.ShowAdmobBannerAtBottom();
        ads.HideBanner();
        ads.DestroyBanner();
        string banner = play.output.Substring(from);
        Assert.Contains("[Ad] AdMob banner ca-app-pub-0000000000000000/0000000001 (smart) loaded and shown at Top", banner);
        Assert.Contains("[Ad] AdMob banner moved to Bottom", banner);
        Assert.Contains("[Ad] AdMob banner hidden", banner);
        Assert.Contains("[Ad] AdMob banner destroyed", banner);
    }

    [Fact]
    public void InterstitialEverySecondLevelCompletionAboveLevelTwo()
    {
        // The save starts the session on the tutorial's second level.
        using var play = new Play(RunTests.Save(d => d.currentLevel = 2));
        // One game over already counted; completing the tutorial's level 2 does not count.
        AdsService.SharedInstance().intercount = 1;
        play.Do("wait 1", "click LevelModeButton", "wait 2");
        // Answers each tutorial prompt until level 2's completion event is logged, giving up after
        // 60 rounds of half a second.
        for (int i = 0; i < 60 && !play.output.Contains("Level_Completed_Event {Level_2"); i++)
            play.Do("click TutorialButton", "wait 0.5");
        play.Do("wait 2");
        Assert.Equal(3, Game.userData.currentLevel);
        // Levels 3 and 4 are played by the controller's own turning (it has no obstacles to jump).
        Game.controller.autoTurn = true;
        string level3 = play.Do("click TapToPlayButton", "wait 25");
        Assert.Equal(4, Game.userData.currentLevel);
        string level4 = play.Do("click TapToPlayButton", "wait 40");
        Assert.Equal(5, Game.userData.currentLevel);
        string shown = @"\[Ad\] .*interstitial .*shown";
        // Both slices were appended last, so removing their lengths leaves everything before level
        // 3; it must hold no interstitial.
        Assert.Equal(0, Count(play.output.Substring(0, play.output.Length - level3.Length - level4.Length), shown));
        // Level 3's completion shows one interstitial and level 4's shows none: one every second
        // counted completion.
        Assert.Equal(1, Count(level3, shown));
        Assert.Equal(0, Count(level4, shown));
    }

    [Fact]
    public void NoAdsAfterRemoveAdsButRewardedVideosStillPlay()
    {
        using var play = new Play();
        DeathRuns.GameOver(play);
        try
        {
            Purchasing.paysForTests = true;
            // Ads are removed with a paid purchase before the game overs counted below.
            play.Do("click RemoveAdsButton", "wait 1");
        }
        finally
        {
            Purchasing.paysForTests = false;
        }
        int from = play.output.Length;
        play.Do("click GameOverPlayButton", "wait 8", "click GameOverPlayButton", "wait 8");
        AdsService.SharedInstance().ShowAdmobBannerAtTop();
        AdsService.SharedInstance().ShowAdmobBannerAtBottom();
        string after = play.output.Substring(from);
        // 3 game overs: the one from DeathRuns and the two replays.
        Assert.Equal(3, Game.userData.endlessAttemptsCount);
        // Neither the interstitials nor the banner calls print anything once ads are removed.
        Assert.DoesNotContain("[Ad]", after);

        // The player asks for a rewarded video, so it still plays.
        Assert.Contains("[Ad] AdMob rewarded ad", play.Do("click EarnButton", "wait 4"));
        // The rewarded video still pays 100: 30 + 100 = 130.
        Assert.Equal(130, Game.coins);
    }

    // The networks are tried in the scene's priority order AdMob, AppLovin, Audience Network; one
    // that has nothing loaded hands on to the next; when none fills nothing is shown (and the
    // rewarded video says so). AdMob filling is the ads test's.
    [Theory]
    [InlineData(false, true, true, "AppLovin interstitial", "AppLovin rewarded video")]
    [InlineData(false, false, true, "Audience Network interstitial", "Audience Network interstitial")]
    [InlineData(false, false, false, null, null)]
    public void AdsFallBackThroughTheNetworksInOrder(bool admob, bool applovin, bool audience, string interstitial, string video)
    {
        // Set before the Play is built so each network's fill holds for the whole session.
        GoogleMobileAds.Api.MobileAds.fill = admob;
        AppLovin.fill = applovin;
        AudienceNetwork.InterstitialAd.fill = audience;
        try
        {
            using var play = new Play();
            DeathRuns.GameOver(play);
            string shown = play.Do("click GameOverPlayButton", "wait 8");
            string rewarded = play.Do("click EarnButton", "wait 4");
            // Exactly one show per step when any network fills; with only Audience Network
            // filling, the rewarded request is served by its interstitial.
            Assert.Equal(interstitial == null ? 0 : 1, Count(shown, @"\[Ad\] .* shown"));
            Assert.Equal(interstitial == null ? 0 : 1, Count(rewarded, @"\[Ad\] .* shown"));
            if (interstitial != null)
            {
                Assert.Contains("[Ad] " + interstitial, shown);
                Assert.Contains("[Ad] " + video, rewarded);
                Assert.Equal(130, Game.coins);
            }
            else
            {
                // With no network filling, the rewarded request shows this dialog and no coins are
                // paid.
                Assert.Contains("[Dialog] No Videos are available at this moment. Please try again later!", rewarded);
                Assert.Equal(30, Game.coins);
            }
        }
        finally
        {
            // Put back to every network filling, which the other tests take for granted.
            GoogleMobileAds.Api.MobileAds.fill = true;
            AppLovin.fill = true;
            AudienceNetwork.InterstitialAd.fill = true;
        }
    }

    [Fact]
    public void LocalizationFollowsTheSystemLanguageAndSwitches()
    {
        // A null data folder gives a new install, and the options pass --lang to Program.Start as
        // the system language.
        using (var play = new Play(null, "--lang", "Russian"))
        {
            string state = play.Do("wait 1", "state");
            Assert.Equal(Local.Language.ru, Local.currentLang);
            Assert.Contains("\"НАЖМИ, ЧТОБЫ ИГРАТЬ\"", state);
            Assert.Contains("\"БЕСКОНЕЧНЫЙ\"", state);

            // The next language (zhHans) has no strings: every text falls back to its original,
            // upper-cased.
            Local.SwitchLang();
            // The language after Russian in the order is zhHans.
            Assert.Equal(Local.Language.zhHans, Local.currentLang);
            state = play.Do("state");
            Assert.Contains("\"TAP TO PLAY\"", state);
            Assert.DoesNotContain("НАЖМИ", state);

            // The last language wraps to the first.
            Local.currentLang = Local.Language.german;
            Local.SwitchLang();
            Assert.Equal(Local.Language.en, Local.currentLang);
        }
        // Ukrainian maps to Russian, while a language with no mapping falls back to English.
        using (new Play(null, "--lang", "Ukrainian"))
            Assert.Equal(Local.Language.ru, Local.currentLang);
        using (new Play(null, "--lang", "Afrikaans"))
            Assert.Equal(Local.Language.en, Local.currentLang);
    }
}

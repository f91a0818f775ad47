using System.IO;
using Xunit;

// Runs played as a player would, for the death, game over and coins tests.
static class DeathRuns
{
    // Claims the daily reward, closes it and starts a run in the given mode.
    public static void Start(Play play, bool endless)
    {
        play.Do("wait 2", "click ClaimButton", "wait 3", "click RewardCloseButton", "wait 1",
            endless ? "click EndlessModeButton" : "click LevelModeButton", "wait 1");
    }

    // Taps at each corner and before each obstacle until the player has turned that many times.
    public static void Turn(Play play, int turns)
    {
        int start = Game.score;
        RunTests.Autoplay(play, () => System.Math.Abs(Game.score - start) >= turns, true, 100);
        Assert.Equal(turns, System.Math.Abs(Game.score - start));
    }

    // Stops tapping: the player runs off the next corner; returns the state once the death is handled.
    public static string Die(Play play)
    {
        string s = "";
        for (int i = 0; i < 40 && !s.Contains("panel ContinueMenu") && !s.Contains("panel GameOverScreen"); i++)
            s = play.Do("wait 0.5", "state");
        return s;
    }

    // A first endless run that ends at score 0 (no continue), on the game over screen; returns the state.
    public static string GameOver(Play play)
    {
        Start(play, true);
        return Die(play);
    }
}

public class DeathTests
{
    // A death at score 3 offers the continue. The video resurrects with a 3-2-1 countdown and
    // the run goes on (the continue timer does not end it later); the second death of the run goes
    // straight to game over. The next run continues for 20 coins; with fewer coins the pay button is
    // not offered, and the timer running out ends the run.
    [Fact]
    public void ContinueByVideoOrCoinsOnceARunElseTheRunEnds()
    {
        using var play = new Play();
        DeathRuns.Start(play, true);
        DeathRuns.Turn(play, 3);
        Assert.Contains("panel ContinueMenu: \"CONTINUE?\" \"3\" \"WATCH VIDEO\" \"20\"", DeathRuns.Die(play));
        string s = play.Do("click WatchVideoButton", "state");
        Assert.Contains("[Ad] AdMob rewarded ad", s);
        Assert.DoesNotContain("panel ContinueMenu", s);
        Assert.Contains("panel ContinueCountDownText: \"3\"", s);
        Assert.Contains("timeScale 0", s);
        Assert.Contains("panel ContinueCountDownText: \"2\"", play.Do("wait 0.7", "state"));
        Assert.Contains("panel ContinueCountDownText: \"1\"", play.Do("wait 0.7", "state"));
        s = play.Do("wait 0.7", "state");
        Assert.DoesNotContain("ContinueCountDownText", s);
        Assert.Contains("timeScale 1", s);
        Assert.False(Game.controller.player.dead);
        DeathRuns.Turn(play, 2);
        Assert.Equal(5, Game.score);
        Assert.Equal(0, Game.userData.endlessAttemptsCount);
        Assert.Contains("panel GameOverScreen: \"ENDLESS MODE\" \"SCORE  5\"", DeathRuns.Die(play));
        Assert.Equal(1, Game.userData.endlessAttemptsCount);

        play.Do("click GameOverPlayButton", "wait 1");
        DeathRuns.Turn(play, 3);
        DeathRuns.Die(play);
        int coins = Game.coins;
        play.Do("click PayCoinsButton", "wait 2.5");
        Assert.Equal(coins - 20, Game.coins);
        Assert.False(Game.controller.player.dead);
        Assert.DoesNotContain("panel ContinueMenu", play.Do("state"));
        DeathRuns.Die(play);

        play.Do("click GameOverPlayButton", "wait 1");
        DeathRuns.Turn(play, 3);
        Game.coins = 10;
        Assert.Contains("panel ContinueMenu: \"CONTINUE?\" \"3\" \"WATCH VIDEO\" \"NO THANKS\"", DeathRuns.Die(play));
        int few = Game.coins;
        Assert.Contains("panel ContinueMenu: \"CONTINUE?\" \"1\"", play.Do("wait 2.2", "state"));
        s = play.Do("wait 2", "state");
        Assert.DoesNotContain("panel ContinueMenu", s);
        Assert.Contains("panel GameOverScreen: \"ENDLESS MODE\" \"SCORE  3\"", s);
        Assert.Equal(few, Game.coins);
        Assert.Equal(3, Game.userData.endlessAttemptsCount);
    }

    // Game.KillPlayer: in level mode the continue is offered from level 4 after 3 turns.
    [Fact]
    public void LevelModeOffersTheContinueAfterThreeTurns()
    {
        using var play = new Play();
        Game.userData.currentLevel = 5;
        Game.userData.completedTutorial = true;
        DeathRuns.Start(play, false);
        DeathRuns.Turn(play, 3);
        Assert.Contains("panel ContinueMenu", DeathRuns.Die(play));
    }

    // The game over screen's texts follow the mode; mode switch, settings and back, play again.
    [Fact]
    public void GameOverScreenSwitchesModeOpensSettingsAndPlaysAgain()
    {
        using var play = new Play();
        DeathRuns.Start(play, true);
        DeathRuns.Turn(play, 2);
        string s = DeathRuns.Die(play);
        Assert.Contains("panel GameOverScreen: \"ENDLESS MODE\" \"SCORE  2\" \"\" \"BEST   2\" \"TRIES 1\"", s);
        Assert.Contains("\"SHARE\"", s);
        s = play.Do("click ModeButton", "wait 1.2", "state");
        Assert.Contains("panel GameOverScreen: \"LEVEL MODE\" \"LEVEL   1\"", s);
        Assert.DoesNotContain("\"SHARE\"", s);
        Assert.False(Game.userData.endlessMode);
        s = play.Do("click SettingsButton", "wait 1", "state");
        Assert.Contains("panel SettingsScreen", s);
        Assert.DoesNotContain("panel GameOverScreen", s);
        s = play.Do("click BackButton", "wait 1", "state");
        Assert.Contains("panel GameOverScreen: \"LEVEL MODE\"", s);
        Assert.DoesNotContain("panel SettingsScreen", s);
        s = play.Do("click GameOverPlayButton", "wait 1", "state");
        Assert.DoesNotContain("panel GameOverScreen", s);
        Assert.Contains("panel PlayScreen", s);
        Assert.Contains("mode level", s);
        Assert.True(Game.UI.playScreen.pauseButton.gameObject.activeSelf);
        Assert.False(Game.controller.player.dead);
    }

    // A death takes a screenshot into the data folder; share sends it with the text.
    [Fact]
    public void DeathScreenshotIsSharedWithTheText()
    {
        using var play = new Play();
        DeathRuns.Start(play, true);
        string path = play.data + "/screenshot.png";
        File.WriteAllText(path, "old");
        DeathRuns.Die(play);
        Assert.Contains("[Screenshot] " + path, play.output);
        Assert.NotEqual("old", File.ReadAllText(path));
        Assert.Contains("Please check your internet connection!", play.Do("offline", "click ShareButton"));
        Assert.DoesNotContain("[Share]", play.output);
        string s = play.Do("online", "click ShareButton");
        Assert.Contains("android.intent.action.SEND", s);
        Assert.Contains("android.intent.extra.STREAM=file://" + path, s);
        Assert.Contains("android.intent.extra.TEXT=\"OMG #", s);
    }

    // Sign-in at launch, the leaderboard and achievements screens, reports of attempts, the
    // level reached and the endless best.
    [Fact]
    public void GooglePlayGetsSignInScreensAndReports()
    {
        using var play = new Play();
        Assert.Contains("[GooglePlay] signed in", play.output);
        Game.userData.currentLevel = 3;
        Game.userData.completedTutorial = true;
        DeathRuns.Start(play, false);
        DeathRuns.Turn(play, 3);
        play.Do("wait 5", "click TapToPlayButton", "wait 1");
        Assert.Equal(4, Game.userData.currentLevel);
        Assert.Contains("[GooglePlay] score 3 reported to leaderboard leaderboard_level", play.output);
        DeathRuns.Die(play);
        Assert.Contains("[GooglePlay] score 1 reported to leaderboard leaderboard_attempts", play.output);
        play.Do("click ModeButton", "wait 1.2", "click GameOverPlayButton", "wait 1");
        DeathRuns.Turn(play, 2);
        string s = DeathRuns.Die(play);
        Assert.Contains("[GooglePlay] score 2 reported to leaderboard leaderboard_endless_best", s);
        Assert.Contains("[GooglePlay] leaderboard screen shown", play.Do("click LeaderboardButton"));
        Assert.Contains("[GooglePlay] achievements screen shown", play.Do("click AchievementsButton"));
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// The daily reward, starting a run, the tutorial, level mode, endless mode and pause.
public class RunTests
{
    // The controller's private state, as its inspector shows it.
    internal static object Field(string name) => typeof(Controller)
        .GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Game.controller);
    public static float Distance => (float)Field("distance");
    public static RopeBase Rope => ((List<RopeBase>)Field("ropePool"))[(int)Field("closestRope")];
    static float Step => Game.controller.speed / 60f;

    // A save made by a first session, then changed by `edit`; returns its folder.
    internal static string Save(Action<Game.UserData> edit)
    {
        using var first = new Play();
        edit(Game.userData);
        Game.SaveGame();
        return first.data;
    }

    // Runs frames until the condition holds; false if it did not within the time.
    internal static bool WaitUntil(Play play, Func<bool> done, float seconds = 10f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) play.Do("wait 0.0167");
        return done();
    }

    // Taps in the frame where the player is `at` units before the corner (the frame's Update moves it a
    // step after reading the distance).
    internal static void TapAt(Play play, float at)
    {
        Assert.True(WaitUntil(play, () => Distance - Step <= at));
        play.Do("tap");
    }

    // Plays as a good player: a tap just before each obstacle (jump) and near each corner (turn), until
    // `done` holds or the player dies.
    // Returns the jumps made; with jump false it runs into the obstacles.
    internal static int Autoplay(Play play, Func<bool> done, bool jump = true, float seconds = 30f)
    {
        Controller c = Game.controller;
        int jumps = 0;
        for (int i = 0; i < seconds * 60 && !done() && !c.player.dead && !c.player.dropped; i++)
        {
            bool obstacle = jump && !c.isJumping && Rope.IsCloseToObstacle(c.player.cachedTransform.localPosition, 1.5f + Step);
            bool corner = (Game.score > 0 || Game.userData.endlessMode) && Distance - Step <= 0.2f;
            play.Do(obstacle || corner ? "tap" : "wait 0.0167");
            if (obstacle && c.isJumping) jumps++;
        }
        return jumps;
    }

    [Fact]
    public void DailyRewardClaimsTheDaysCoinsCountsDownClosesAndSchedulesTheNextDay()
    {
        string data;
        using (var play = new Play())
        {
            data = play.data;
            string s = play.Do("wait 2", "state");
            Assert.Contains("\"DAY 1\" \"20\" \"DAY 2\" \"40\" \"DAY 3\" \"60\" \"DAY 4\" \"80\" \"CLAIM\"", s);
            Assert.Contains("[Notification] rewards \"Daily reward\": \"Your day 2 coins are ready!", play.output);
            Assert.True(play.output.IndexOf("channel rewards (Rewards) registered") < play.output.IndexOf("[Notification] rewards"));
            s = play.Do("click ClaimButton", "wait 2", "state");
            Assert.Equal(30, Game.coins);
            Assert.Contains("\"NEXT REWARD IN\" \"23\" \"59\"", s);
            Assert.Contains("\"CLOSE\"", s);
            s = play.Do("click RewardCloseButton", "wait 1", "state");
            Assert.DoesNotContain("panel WeeklyReward", s);
        }
        // The next day (24 to 30 hours later, on the day before today) the streak goes on: day 2 pays 40
        // and day 3 is announced.
        using (var first = new Play(data))
        {
            double hours = 24 + Math.Min(DateTime.Now.TimeOfDay.TotalHours, 12) / 2;
            Game.userData.lastTimePlayed = DateTime.Now.AddHours(-hours).ToString();
            Game.SaveGame();
        }
        using var next = new Play(data);
        Assert.Contains("Your day 3 coins are ready!", next.output);
        Assert.Contains("\"CLAIM\"", next.Do("wait 2", "state"));
        // Closed while the coins still fly: they all land and are saved.
        next.Do("click ClaimButton", "click RewardCloseButton", "wait 2");
        Assert.Equal(70, Game.coins);
        // The device's language and region change before the next launch: the saved times still read.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
        var restarted = new Play(data);
        CultureInfo.CurrentCulture = culture;
        using (restarted) Assert.Equal(70, Game.coins);
    }

    // The mute, shadows and endless toggles are kept; play starts the run in the chosen mode.
    [Fact]
    public void StartMenuTogglesAreKeptAndPlayStartsTheRun()
    {
        using var play = new Play();
        play.Do("wait 2");
        Assert.Equal(LightShadows.None, UnityEngine.Object.FindObjectOfType<Light>().shadows);
        play.Do("click MuteToggle", "click ShadowsToggle", "click EndlessButton");
        Assert.True(Game.userData.mute);
        Assert.True(Game.userData.useShadows);
        Assert.Equal(LightShadows.Hard, UnityEngine.Object.FindObjectOfType<Light>().shadows);
        Assert.Contains("\"ENDLESS MODE\"", play.Do("wait 1", "state"));
        Assert.True(Game.userData.endlessMode);
        string s = play.Do("click PlayButton", "wait 1", "state");
        Assert.DoesNotContain("panel StartPanel", s);
        Assert.Contains("panel PlayScreen", s);
        Assert.True(Game.userData.endlessMode);
        Assert.Equal(0, Game.score);
        Assert.False(Game.controller.isShowingIntro);
        Assert.True(Game.controller.active);
        float x = Game.controller.player.cachedTransform.localPosition.x;
        play.Do("wait 0.2");
        Assert.True(Game.controller.player.cachedTransform.localPosition.x > x);
        using var restarted = new Play(play.data);
        Assert.True(Game.UI.muteToggle.isOn);
        Assert.True(Game.UI.shadowsToggle.isOn);
        Assert.Equal(LightShadows.Hard, UnityEngine.Object.FindObjectOfType<Light>().shadows);
    }

    // The level and endless buttons each switch from the other mode and start the run.
    [Theory]
    [InlineData("LevelModeButton", false)]
    [InlineData("EndlessModeButton", true)]
    public void ModeButtonsSwitchTheModeAndStartTheRun(string button, bool endless)
    {
        using var play = new Play(Save(d => d.endlessMode = !endless));
        string s = play.Do("wait 2", "click " + button, "wait 1", "state");
        Assert.Contains("panel PlayScreen", s);
        Assert.Equal(endless, Game.userData.endlessMode);
        Assert.Equal(endless ? 0 : 1, Game.score);
        Assert.True(Game.controller.active);
    }

    [Fact]
    public void TutorialPromptsTurnAndJumpThenLevelTwoCompletesIt()
    {
        using var play = new Play();
        string s = play.Do("wait 2", "click PlayButton", "wait 2", "state");
        Assert.Contains("panel TutorialScreen: \"TAP TO TURN\"", s);
        Assert.Equal(1, Game.score);
        play.Do("tap", "wait 0.5");
        Assert.Equal(1, Game.score);   // the player's own taps do not turn in the tutorial
        // Paused and resumed at the prompt: after the countdown the prompt still takes the press.
        play.Do("pause", "resume", "click ResumeButton", "wait 2");
        play.Do("click TutorialButton", "wait 4", "click TapToPlayButton", "wait 2");
        Assert.Equal(2, Game.userData.currentLevel);
        play.Do("click TutorialButton", "wait 2");
        Assert.Equal(1, Game.score);
        Assert.Contains("panel TutorialScreen: \"TAP TO JUMP\"", play.Do("state"));
        play.Do("click TutorialButton");
        Assert.True(Game.controller.isJumping);
        Assert.False(Game.userData.completedTutorial);
        Assert.Contains("panel TutorialScreen: \"TAP TO TURN\"", play.Do("wait 2", "state"));
        play.Do("click TutorialButton", "wait 4");
        Assert.False(Game.controller.player.dead);
        Assert.True(Game.userData.completedTutorial);
        Assert.Equal(3, Game.userData.currentLevel);
        Assert.Contains("\"LEVEL 3\"", play.Do("state"));
        using var restarted = new Play(play.data);
        Assert.True(Game.userData.completedTutorial);
        Assert.Equal(3, Game.userData.currentLevel);
    }

    [Fact]
    public void LevelModeTurnsJumpsCollectsAndTeleportsToTheNextLevel()
    {
        string data = Save(d => { d.currentLevel = 3; d.completedTutorial = true; });
        using var play = new Play(data);
        int coins = Game.coins;
        play.Do("wait 1", "click PlayButton", "wait 1");
        Assert.Equal(3, Game.score);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Coin>(), c => c.mesh.localEulerAngles.z > 0f);
        Autoplay(play, () => Game.score < 3);
        Assert.Equal(2, Game.score);
        int jumps = Autoplay(play, () => Game.userData.currentLevel == 4);
        string s = play.Do("state");
        Assert.Contains("TAP TO PLAY", s);
        Assert.Equal(1, jumps);
        Assert.Equal(coins + 1, Game.coins);
        Assert.False(Game.controller.active);
        play.Do("click TapToPlayButton", "wait 0.5");
        Assert.True(Game.controller.active);
        Assert.Equal(4, Game.score);
        Assert.Contains("\"LEVEL 4\"", play.Do("state"));
    }

    [Fact]
    public void LevelModeMistimedTapDropsObstacleKillsAndTriesCount()
    {
        string data = Save(d => { d.currentLevel = 4; d.completedTutorial = true; });
        using var play = new Play(data);
        play.Do("wait 1", "click PlayButton", "wait 0.5");
        TapAt(play, 1.8f);
        Assert.True(Game.controller.player.dropped);
        string s = play.Do("wait 2.5", "state");
        Assert.Contains("TRIES 1", s);
        play.Do("click GameOverPlayButton", "wait 1");
        Autoplay(play, () => false, false);
        s = play.Do("wait 2.5", "state");
        Assert.True(Game.controller.player.dead);
        Assert.Contains("TRIES 2", s);
    }

    [Fact]
    public void EndlessModeCountsTurnsRecyclesRopesAndKeepsTheBest()
    {
        using var play = new Play();
        play.Do("wait 2", "click EndlessModeButton", "wait 1");
        // As after a thousand turns: the path index is past the level's path list, and the run goes on.
        Game.controller.pathIndex = Game.controller.currentLevel.paths.Count;
        var pool = (List<RopeBase>)Field("ropePool");
        RopeBase first = pool[0];
        Autoplay(play, () => Game.score == 12);
        Assert.Equal(12, Game.score);
        Assert.False(Game.controller.player.dead);
        Assert.Equal(10, pool.Count);
        // 5 turns walk to the middle of the pool, the next 7 each move its first rope to the end.
        Assert.Equal(3, pool.IndexOf(first));
        play.Do("wait 4");   // no more taps: past the corner and dead
        Assert.True(Game.controller.player.dead);
        play.Do("click NoThanksButton", "wait 1");
        Assert.Equal(12f, Game.userData.highscore);
        Assert.Contains("\"BEST   12\"", play.Do("state"));
        using var restarted = new Play(play.data);
        Assert.Equal(12f, Game.userData.highscore);
        Assert.Contains("\"BEST 12\"", restarted.Do("wait 1", "state"));
    }

    [Fact]
    public void PauseFreezesTheRunAndResumeCountsDown()
    {
        string data = Save(d => { d.currentLevel = 3; d.completedTutorial = true; });
        using var play = new Play(data);
        play.Do("wait 1", "click PlayButton", "wait 0.5", "click PauseButton");
        Transform p = Game.controller.player.cachedTransform;
        Vector3 at = p.position;
        string s = play.Do("wait 1", "state");
        Assert.Equal(at, p.position);
        Assert.Contains("timeScale 0", s);
        Assert.Contains("\"RESUME\"", s);
        play.Do("click ResumeButton", "wait 1");
        Assert.Equal(at, p.position);
        play.Do("wait 0.6");
        Assert.Equal(1f, Time.timeScale);
        Assert.NotEqual(at, p.position);
        Assert.True(Game.UI.playScreen.pauseButton.gameObject.activeSelf);
        // The app goes to the background: paused, and it stays paused when it comes back.
        play.Do("pause");
        Assert.Equal(0f, Time.timeScale);
        at = p.position;
        play.Do("resume", "wait 1");
        Assert.Equal(at, p.position);
        Assert.Contains("\"RESUME\"", play.Do("state"));
        play.Do("click ResumeButton", "wait 2");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.controller.player.dead);
    }
}

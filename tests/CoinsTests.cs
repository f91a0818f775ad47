using System;
using Xunit;

public class CoinsTests
{
    // Dragging the strip to a locked shape, unlocking it for its cost; the next run uses it.
    [Fact]
    public void UnlockedShapeIsUsedOnTheNextRun()
    {
        using var play = new Play();
        Assert.Contains("\"CUBE\"", DeathRuns.GameOver(play));
        Game.coins = 150;
        string s = play.Do("drag ShapeSelector -100", "wait 1", "state");
        Assert.Contains("\"SLAB\" \"100\"", s);
        Assert.Contains("\"UNLOCK\"", s);
        play.Do("click UnlockButton", "wait 1");
        Assert.Equal(50, Game.coins);
        Assert.True(Game.userData.shapesLockData[1]);
        play.Do("click GameOverPlayButton", "wait 1");
        Assert.Same(Game.shapes[1].spawnedPlayer, Game.controller.player);
        Assert.Equal(1, Game.userData.currentShape);
        Assert.False(Game.controller.player.dead);
    }

    // The rewarded video, the first Facebook and Twitter visits, rating, and the gift 6 hours
    // after the last one give 100 coins each.
    [Fact]
    public void FreeCoinsFromVideoVisitsRatingAndGift()
    {
        using var play = new Play();
        DeathRuns.GameOver(play);
        int coins = Game.coins;
        Assert.Contains("[Ad] AdMob rewarded ad", play.Do("click EarnButton", "wait 3"));
        Assert.Equal(coins += 100, Game.coins);
        Assert.Contains("[OpenURL] https://www.facebook.com/quaveren", play.Do("click FacebookButton", "wait 3"));
        Assert.Equal(coins += 100, Game.coins);
        Assert.Contains("[OpenURL] https://twitter.com/quaveren", play.Do("click TwitterButton", "wait 3"));
        Assert.Equal(coins += 100, Game.coins);
        string s = play.Do("click RateUsButton", "wait 1");
        Assert.Contains("[OpenURL] market://details?id=", s);
        Assert.Contains("[Dialog] THANK YOU!", s);
        play.Do("click DialogOKButton", "wait 3");
        Assert.Equal(coins += 100, Game.coins);
        Assert.True(Game.userData.rated);
        // A second visit opens the page but gives nothing.
        play.Do("click FacebookButton", "wait 3");
        Assert.Equal(coins, Game.coins);

        // The next game over, 6 hours after the last gift, offers the gift.
        Game.userData.lastTimeGiftWasRecieved = DateTime.Now.AddHours(-6.1).ToString();
        play.Do("click GameOverPlayButton", "wait 1");
        DeathRuns.Die(play);
        coins = Game.coins;
        play.Do("click GiftButton", "wait 3");
        Assert.Equal(coins += 100, Game.coins);
        Assert.False(Game.IsGiftReady());
        using var again = new Play(play.data);
        Assert.Equal(coins, Game.coins);
    }

    // Game.LoadSave: a launch sooner than 24 hours after the last one waits; a skipped calendar
    // day resets the streak to 1. (A launch a day later is the daily reward test's.)
    [Theory]
    [InlineData(20, 2, 2, false)]
    [InlineData(48, 3, 1, null)]
    public void DailyStreakWaitsADayAndResetsAfterASkippedDay(int hoursAgo, int streak, int expected, bool? reward)
    {
        using var play = new Play(RunTests.Save(d =>
        {
            d.lastTimePlayed = DateTime.Now.AddHours(-hoursAgo).ToString();
            d.dayPlayedInARow = streak;
        }));
        string s = play.Do("wait 2", "state");
        Assert.Equal(expected, Game.userData.dayPlayedInARow);
        Assert.Contains("panel WeeklyReward", s);
        if (reward != null) Assert.Equal(reward, s.Contains("\"CLAIM\""));
        Assert.Contains("\"DAY " + Math.Min(expected, 4) + "\"", s);
    }

    // WeeklyReward: the seventh day pays 200 coins.
    [Fact]
    public void SeventhDayPays200()
    {
        using var play = new Play(RunTests.Save(d =>
        {
            d.lastTimePlayed = DateTime.Now.AddHours(-24).ToString();
            d.dayPlayedInARow = 6;
        }));
        play.Do("wait 2", "click ClaimButton", "wait 3");
        Assert.Equal(7, Game.userData.dayPlayedInARow);
        Assert.Equal(210, Game.coins);
    }
}

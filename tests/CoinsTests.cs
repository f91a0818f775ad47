using System;
using Xunit;

public class CoinsTests
{
    // Ends a first endless run at score 0 (no continue), on the game over screen.
    static string GameOver(Play play)
    {
        DeathRuns.Start(play, true);
        return DeathRuns.Die(play);
    }

    // Job 9: dragging the strip to a locked shape, unlocking it for its cost; the next run uses it.
    [Fact]
    public void UnlockedShapeIsUsedOnTheNextRun()
    {
        using var play = new Play();
        Assert.Contains("\"CUBE\"", GameOver(play));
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

    // Rule: a shape unlocks for its cost; with too few coins the purchase screen opens instead.
    [Theory]
    [InlineData(100, true)]
    [InlineData(99, false)]
    public void UnlockCostsTheShapePriceOrOpensThePurchaseScreen(int coins, bool unlocks)
    {
        using var play = new Play();
        GameOver(play);
        Game.coins = coins;
        string s = play.Do("drag ShapeSelector -100", "wait 1", "click UnlockButton", "wait 1", "state");
        Assert.Equal(unlocks, Game.shapes[1].unlocked);
        Assert.Equal(unlocks ? 0 : coins, Game.coins);
        Assert.Equal(!unlocks, s.Contains("panel IAPScreen"));
        Assert.Equal(!unlocks, s.Contains("\"UNLOCK\""));
    }

    // Job 10: the rewarded video, the first Facebook and Twitter visits and rating give 100 coins each.
    [Fact]
    public void FreeCoinsFromVideoVisitsAndRating()
    {
        using var play = new Play();
        GameOver(play);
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
        Game.instance.OpenFacebook();
        play.Do("wait 3");
        Assert.Equal(coins, Game.coins);
        using var again = new Play(play.data);
        Assert.Equal(coins, Game.coins);
    }

    // Rule (Game.IsGiftReady, shown by the shape strip): the gift is ready 6 hours after the last one
    // and gives 100 coins.
    [Theory]
    [InlineData(5.9, false)]
    [InlineData(6.1, true)]
    public void GiftIsReadyEverySixHours(double hoursAgo, bool ready)
    {
        using var play = new Play();
        DeathRuns.Start(play, true);
        Game.userData.lastTimeGiftWasRecieved = DateTime.Now.AddHours(-hoursAgo).ToString();
        DeathRuns.Die(play);
        Assert.Equal(ready, Game.UI.gameOverScreen.giftButton.gameObject.activeInHierarchy);
        if (ready)
        {
            int coins = Game.coins;
            play.Do("click GiftButton", "wait 3");
            Assert.Equal(coins + 100, Game.coins);
            Assert.False(Game.IsGiftReady());
        }
    }

    // Rule (Game.LoadSave): a launch 24 to 36 hours after the last one adds a streak day with its
    // reward; sooner it waits; a skipped calendar day resets the streak to 1.
    [Theory]
    [InlineData(24, 2, 3, true)]
    [InlineData(20, 2, 2, false)]
    [InlineData(48, 3, 1, null)]
    public void DailyStreakCountsOneDayAndResetsAfterASkippedDay(int hoursAgo, int streak, int expected, bool? reward)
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

    // Rule (WeeklyReward): the day's reward is 20, 40, 60, 80, 100, 120 and 200 coins for days 1 to 7.
    [Theory]
    [InlineData(1, 20)]
    [InlineData(2, 40)]
    [InlineData(3, 60)]
    [InlineData(4, 80)]
    [InlineData(5, 100)]
    [InlineData(6, 120)]
    [InlineData(7, 200)]
    public void WeeklyRewardPaysTheDaysAmount(int day, int amount)
    {
        using var play = new Play(RunTests.Save(d =>
        {
            d.lastTimePlayed = DateTime.Now.AddHours(-24).ToString();
            d.dayPlayedInARow = day - 1;
        }));
        play.Do("wait 2", "click ClaimButton", "wait 3");
        Assert.Equal(day, Game.userData.dayPlayedInARow);
        Assert.Equal(10 + amount, Game.coins);
    }
}

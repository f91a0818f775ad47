using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsDailyRewardWithIntroBehindStartMenu()
    {
        using var play = new Play();
        string state = play.Do("wait 2", "state");
        Assert.Contains("panel WeeklyReward", state);
        Assert.Contains("panel StartPanel", state);
        Assert.Contains("isShowingIntro=True", state);
        Assert.Contains("[GooglePlay] signed in", play.output);
    }
}

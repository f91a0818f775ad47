using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsDailyRewardWithIntroBehindStartMenu()
    {
        using var play = new Play(null, "--lang", "Russian");
        string state = play.Do("wait 2", "state");
        Assert.Contains("panel WeeklyReward: \"ЕЖЕДНЕВНАЯ НАГРАДА\"", state);
        Assert.Contains("panel StartPanel: \"НАЖМИ, ЧТОБЫ ИГРАТЬ\"", state);
        Assert.Contains("isShowingIntro=True", state);
        Assert.Contains("[GooglePlay] signed in", play.output);
        // The new install's save is on disk, every shape is spawned with the first one in play, and
        // the theme's colours are applied.
        Assert.Contains("userdata", File.ReadAllText(Directory.GetFiles(play.data).Single()));
        Assert.All(Game.shapes, s => Assert.NotNull(s.spawnedPlayer));
        Assert.Equal(new[] { true, false, false }, Game.shapes.Select(s => s.spawnedPlayer.gameObject.activeSelf));
        Assert.Same(Game.shapes[0].spawnedPlayer, Game.controller.player);
        Assert.Equal(Game.instance.currentTheme.camera, Camera.main.backgroundColor);
    }
}

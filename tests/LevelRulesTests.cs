using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the runs rest on: level layouts (Controller.GenerateLevel/BuildLevel/Restart), speed, the turn
// window, and the save across a restart.
public class LevelRulesTests
{
    static List<RopeBase> Ropes => (List<RopeBase>)RunTests.Field("ropePool");

    // Builds `level` as the game does when a run reaches it.
    static void Build(int level)
    {
        Game.userData.currentLevel = level;
        Game.controller.Restart();
    }

    [Fact]
    public void LevelsOneAndTwoHaveFixedLayouts()
    {
        using var play = new Play();
        play.Do("wait 1", "click PlayButton", "wait 1");
        for (int n = 0; n < 2; n++)
        {
            Build(1);
            Assert.Equal(new[] { 40f, 10f }, Ropes.Where(r => r.gameObject.activeSelf).Select(r => r.length));
            Assert.True(Ropes[1].hasInTeleport);
            Assert.Empty(Ropes[1].childObstacles);
            Build(2);
            Assert.Equal(new[] { 40f, 15f, 10f }, Ropes.Where(r => r.gameObject.activeSelf).Select(r => r.length));
            Assert.Equal(new[] { 7.5f }, Ropes[1].childObstacles.Select(o => o.localPosition.x));
            Assert.False(Ropes[1].hasInTeleport);
            Assert.True(Ropes[2].hasInTeleport);
            Assert.Equal(2, Game.score);
            Assert.Equal(10f, Game.controller.speed);
        }
    }

    // Level + 2 chunks of 10 to 25 units; a chunk under 15 gets no obstacle, the others one each up to
    // the level's cap; the rope built from a chunk carries its obstacles (the exit rope none); the
    // speed rises in tiers; a retry keeps the layout. A level a tier of cap and speed.
    [Fact]
    public void LevelsScaleObstaclesAndSpeed()
    {
        using var play = new Play();
        play.Do("wait 1", "click PlayButton", "wait 1");
        var table = new (int level, int cap, float speed)[]
        {
            (5, 1, 10f), (6, 2, 10.5f), (11, 3, 11f), (15, 4, 11f), (25, 5, 12f),
        };
        foreach (var (level, cap, speed) in table)
        {
            Build(level);
            Assert.Equal(level, Game.controller.currentLevel.index);
            List<PathChunk> paths = Game.controller.currentLevel.paths.Take(level + 2).ToList();
            Assert.All(paths, p => Assert.InRange(p.length, 10f, 25f));
            Assert.All(paths, p => Assert.Equal(p.length < 15f ? 0 : p.obstacleCount, p.obstacleCount));
            Assert.All(paths, p => Assert.InRange(p.obstacleCount, 0, 1));
            int obstacles = paths.Sum(p => p.obstacleCount);
            Assert.InRange(obstacles, 0, cap);
            if (level >= 20) Assert.Equal(cap, obstacles);
            int built = Math.Min(level + 1, Ropes.Count);
            for (int i = 1; i < built; i++)
                Assert.Equal(i == level ? 0 : paths[i].obstacleCount, Ropes[i].childObstacles.Count);
            Assert.Equal(level, Game.score);
            Assert.Equal(speed, Game.controller.speed, 3);
        }
        float[] lengths = Ropes.Select(r => r.length).ToArray();
        Game.controller.Restart();
        Assert.Equal(lengths, Ropes.Select(r => r.length));
    }

    // A coin on a rope with obstacles (RopeBase.PlaceCoin) lies on it: a unit past a single obstacle,
    // midway between two.
    [Fact]
    public void CoinsLiePastOrBetweenTheRopesObstacles()
    {
        using var play = new Play();
        play.Do("wait 1", "click PlayButton", "wait 1");
        var obstacles = ((HandyUtilities.PoolSystem.Pool<Obstacle>[])RunTests.Field("obstaclePool"))[0];
        var coins = (HandyUtilities.PoolSystem.Pool<Coin>)RunTests.Field("coinPool");
        RopeBase rope = Ropes[1];
        rope.SetLength(20f);
        rope.PlaceObstacle(obstacles.Pick(), .5f);
        Coin coin = coins.PickReadyOne();
        rope.PlaceCoin(coin);
        Assert.Equal(11f, coin.cachedTransform.localPosition.x, 3);
        rope.PlaceObstacle(obstacles.Pick(), .25f);
        coin = coins.PickReadyOne();
        rope.PlaceCoin(coin);
        Assert.Equal(7.5f, coin.cachedTransform.localPosition.x, 3);
    }

    // Controller.Turn at a distance to the corner: inside 1.25 * (rope width - player width) = 1.5 it
    // turns; outside it the player drops once the tutorial is done or in endless mode, not in the
    // tutorial; further than 2 before the corner a tap is only a jump request. (A drop before the
    // corner is the run tests'.)
    [Theory]
    [InlineData(3, false, 1.0f, "turn")]
    [InlineData(3, false, -1.8f, "drop")]
    [InlineData(3, false, 3f, "none")]
    [InlineData(1, false, 1.8f, "turn")]
    [InlineData(1, true, 1.8f, "drop")]
    public void TurnWindowTurnsOrDrops(int level, bool endless, float at, string result)
    {
        string data = RunTests.Save(d => { d.currentLevel = level; d.completedTutorial = level > 2; d.endlessMode = endless; });
        using var play = new Play(data);
        play.Do("wait 1", "click PlayButton", "wait 0.5");
        int score = Game.score;
        Assert.True(RunTests.WaitUntil(play, () => RunTests.Distance <= at));
        Game.controller.Turn();
        play.Do("wait 0.1");
        Assert.Equal(result == "drop", Game.controller.player.dropped);
        int turned = result == "turn" ? 1 : 0;
        Assert.Equal(endless ? score + turned : score - turned, Game.score);
    }

    // A restart keeps what the run tests' restarts do not check: the unlocked and chosen shape and the
    // level's tries.
    [Fact]
    public void SaveKeepsShapesAndTriesAcrossARestart()
    {
        string data = RunTests.Save(d =>
        {
            d.currentLevel = 7;
            d.currentLevelAttempts = 4;
            d.completedTutorial = true;
            d.shapesLockData[1] = true;
            d.currentShape = 1;
        });
        using var play = new Play(data);
        Assert.True(Game.shapes[1].unlocked);
        Assert.False(Game.shapes[2].unlocked);
        Assert.Same(Game.shapes[1].spawnedPlayer, Game.controller.player);
        Assert.Contains("\"TRIES\\n4\"", play.Do("wait 1", "click PlayButton", "wait 1", "state"));
    }

    // A level longer than the pool of 10 ropes goes on on recycled ropes, the exit on its path 12.
    [Fact]
    public void LongLevelRecyclesRopesUpToItsExit()
    {
        string data = RunTests.Save(d => { d.currentLevel = 12; d.completedTutorial = true; });
        using var play = new Play(data);
        play.Do("wait 1", "click PlayButton", "wait 0.5");
        RunTests.Autoplay(play, () => Game.score == 0, true, 60);
        Assert.Equal(0, Game.score);
        Assert.Equal(12, Game.userData.currentLevel);
        RunTests.Autoplay(play, () => Game.userData.currentLevel == 13, true, 10);
        Assert.Equal(13, Game.userData.currentLevel);
        Assert.Contains("[Flurry] Level_Completed_Event {Level_12=Attempts_0}", play.output);
    }
}

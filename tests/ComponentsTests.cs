using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Sound, the unicycle rig and the small components, through the scene that holds them.
public class ComponentsTests
{
    static float Metres(string text) => float.Parse(text.Replace(" m", ""), CultureInfo.InvariantCulture);

    [Fact]
    public void SoundLayersFadeWithTheRunTheSlideLoopsAndMuteSilencesAll()
    {
        using var play = new Play();
        SoundManager sound = Game.sound;
        AudioSource[] layers = sound.soundLayersSources;
        AudioSource slide = Camera.main.GetComponents<AudioSource>().Single(a => a.clip == sound.sliding);
        Assert.All(layers.Append(slide), a => Assert.True(a.loop && a.isPlaying));

        // A run fades layer 1 in to the layer volume and slides; death stops the slide and the game
        // over screen fades the upper layers out.
        play.Do("wait 1", "click EndlessModeButton", "wait 1");
        Assert.Equal(new[] { 1f, 0.5f, 0f }, layers.Select(a => a.volume));
        Assert.True(slide.isPlaying);
        play.Do("wait 7");
        Assert.True(Game.UI.gameOverScreen.isVisible);
        Assert.False(slide.isPlaying);
        Assert.Equal(new[] { 1f, 0f, 0f }, layers.Select(a => a.volume));

        // Mute silences every source, music, effects, slide and layers; a new run keeps it.
        play.Do("click GameOverMuteToggle", "click GameOverPlayButton", "wait 1");
        Assert.All(Camera.main.GetComponents<AudioSource>(), a => Assert.True(a.mute));
        Assert.True(slide.isPlaying);
    }

    [Fact]
    public void UnicycleDrivesCrashesAndSavesItsDistance()
    {
        using var play = new Play(null, "--unicycle");
        Unicycle cycle = Object.FindObjectOfType<Unicycle>();
        Milestone high = cycle.hightscoreMilestone, last = cycle.lastScoremilestone;

        // A touch on the right half drives the wheel forward; the distance text follows it until
        // the frame hits the ground. No record yet: no milestone.
        play.Do("touch 900 300 0.3");
        Assert.False(high.gameObject.activeSelf);
        float driving = Metres(cycle.distanceText.text);
        Assert.True(driving > 0f, cycle.distanceText.text);
        play.Do("wait 2");
        float first = Metres(cycle.distanceText.text);
        Assert.True(first > driving);
        Assert.Equal(first, Game.userData.highscore, 2);
        Assert.Equal(first, Game.userData.totalMetersTravelled, 2);
        play.Do("wait 1");
        Assert.Equal(first, Metres(cycle.distanceText.text));

        // Space resets the rig: the highscore milestone stands at the record, the last run's is
        // hidden as it is the record.
        play.Do("key Space");
        Assert.True(high.gameObject.activeSelf);
        Assert.Equal(cycle.distanceText.text, high.text.text);
        Assert.Equal(first, high.transform.position.x, 2);
        Assert.False(last.gameObject.activeSelf);

        // A shorter run keeps the record, adds to the metres and gets its own milestone.
        play.Do("touch 900 300 0.1", "wait 3");
        float second = Metres(cycle.distanceText.text);
        Assert.True(second > 0f && second < first, cycle.distanceText.text);
        Assert.Equal(first, Game.userData.highscore, 2);
        Assert.Equal(first + second, Game.userData.totalMetersTravelled, 2);
        play.Do("key Space");
        Assert.True(last.gameObject.activeSelf);
        Assert.Equal(cycle.distanceText.text, last.text.text);

        using var restart = new Play(play.data, "--unicycle");
        restart.Do("wait 0.1");
        Assert.Equal(first + second, Game.userData.totalMetersTravelled, 2);
        Assert.Equal(string.Format(CultureInfo.InvariantCulture, "{0:0.00} m", first),
            Object.FindObjectOfType<Unicycle>().hightscoreMilestone.text.text);
    }

    [Fact]
    public void FpsMeterShowsTheFrameRateAlsoWhilePaused()
    {
        using var play = new Play();
        Text fps = Object.FindObjectOfType<FPSMeter>().GetComponent<Text>();
        play.Do("wait 1");
        Assert.Equal("60.0", fps.text);
        play.Do("click EndlessModeButton", "wait 1", "pause");
        Assert.Equal(0f, Time.timeScale);
        fps.text = "";
        play.Do("wait 1");
        Assert.Equal("60.0", fps.text);
    }

    [Fact]
    public void RotatorSpinsTheTeleports()
    {
        using var play = new Play();
        play.Do("wait 1", "click LevelModeButton", "wait 2");
        Rotator spin = Object.FindObjectsOfType<Rotator>().First();
        float before = spin.transform.localEulerAngles.y;
        play.Do("wait 0.5");
        Assert.Equal(45f, (spin.transform.localEulerAngles.y - before + 360f) % 360f, 1);
    }

    [Fact]
    public void SplashesBurstOverTheScreenAndClearAfterThreeSeconds()
    {
        using var play = new Play();
        play.Do("wait 0.1");
        Splashes splashes = Game.instance.splash;
        SpriteRenderer[] clones = splashes.GetComponentsInChildren<SpriteRenderer>().Where(r => r != splashes.prefab).ToArray();
        Assert.Equal(10, clones.Length);
        Assert.False(splashes.prefab.gameObject.activeSelf);

        play.Do("key Space", "wait 1");
        Assert.True(splashes.active);
        Assert.All(clones, c => Assert.True(c.transform.localScale.x > 0f));
        play.Do("wait 3");
        Assert.False(splashes.active);
        Assert.All(clones, c => Assert.Equal(Vector3.zero, c.transform.localScale));
    }

    [Fact]
    public void HighscoreFlagIsParkedWithItsDigitPool()
    {
        using var play = new Play();
        play.Do("wait 1");
        HighscoreFlag flag = Game.controller.flag;
        Assert.Equal(-1000f, flag.transform.position.y);

        // Number3D pools one digit mesh a place.
        Number3D number = flag.number;
        MeshFilter[] pool = number.GetComponentsInChildren<MeshFilter>(true).Where(f => f.transform.parent == number.transform).ToArray();
        Assert.Equal(number.capacity, pool.Length);
    }

    [Fact]
    public void FacebookIsActivatedOnEveryLaunch()
    {
        using var play = new Play();
        Assert.Contains("[Facebook] app activated", play.output);
        using var restart = new Play(play.data);
        Assert.Contains("[Facebook] app activated", restart.output);
    }
}

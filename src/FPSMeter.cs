using UnityEngine;
using UnityEngine.UI;

// Attach this to a UI Text to make a frames/second indicator.
//
// It calculates frames/second over each updateInterval,
// so the display does not keep changing wildly.
//
// It is also fairly accurate at very low FPS counts (<10).
// We do this not by simply counting frames per interval, but
// by accumulating FPS for each frame. This way we end up with
// correct overall FPS even if the interval renders something like
// 5.5 frames.
[RequireComponent(typeof(Text))]
public sealed class FPSMeter : MonoBehaviour
{
    private UnityEngine.UI.Text text;
    float accum = 0; // FPS accumulated over the interval
    int frames = 0; // Frames drawn over the interval
    float timeleft; // Left time for current interval

    public float FPS { get; private set; }
    private float updateInterval = 0.5f;

    public FPSMeter (float updateInterval = 0.5f)
    {
        this.updateInterval = updateInterval;
    }

    void Awake ()
    {
        text = this.GetComponent<Text>();
    }

    public void Update()
    {
        // Unscaled time keeps the reading independent of Time.timeScale, so slowing or pausing the
        // game does not distort it.
        timeleft -= Time.unscaledDeltaTime;
        // Per-frame rates are summed and averaged; frames of 0.1 s and 0.2 s give (10 + 5) / 2 =
        // 7.5.
        accum += 1.0f / Time.unscaledDeltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            FPS = accum / frames;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;

            // display one fractional digit
            text.text = FPS.ToString( "0.0" );
        }
    }
}

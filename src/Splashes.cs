/*
 * Paint splash effect built from ten clones of a prefab sprite, placed beside it. PerformSplash
 * gives each clone a random position, speed, scale, delay, duration and rotation in the paint
 * colour; Update grows each one toward its scale after its delay and fades it once its duration
 * runs out; Prepare collapses them to zero scale and stops the effect.
 */
using HandyUtilities;
using UnityEngine;

public class Splashes : MonoBehaviour {

  public SpriteRenderer prefab;
  Splash[] splashes;
  public bool active;
  Timer splashTimer;
  public RandomFloatRange speedRange;
  public RandomFloatRange scaleRange;
  public RandomFloatRange delayRange;
  public RandomFloatRange durationRange;
  public RandomFloatRange positionRange;

  public class Splash {
    public SpriteRenderer sprite;
    public Transform transform;
    public float speed = 10f;
    public float scale = 1f;
    public Timer delay;
    public bool ready;
    public float duration;

    public void Start() {
      ready = false;
      delay.Reset();
    }
  }

  void Start() {
    splashTimer = new Timer(1, false);
    int count = 10;
    this.splashes = new Splash[count];
    for (int i = 0; i < count; i++) {
      SpriteRenderer r = Instantiate(prefab);
      r.transform.SetParent(this.prefab.transform.parent);
      r.transform.localEulerAngles = prefab.transform.localEulerAngles;
      this.splashes[i] = new Splash() {
        sprite = r,
        transform = r.transform,
        delay = new Timer(1)
      };
    }

    this.prefab.gameObject.SetActive(false);
  }

  public void PerformSplash() {
    // Drops pending Prepare calls from an earlier burst so they cannot end this one early.
    CancelInvoke("Prepare");
    this.active = true;
    splashTimer.Reset();
    for (int i = 0; i < this.splashes.Length; i++) {
      
      Splash splash = this.splashes[i];

      Vector3 pos = splash.transform.localPosition;
      pos.x = positionRange.Get();
      pos.y = positionRange.Get();
      pos.z = UnityEngine.Random.Range(-1f, 1f);
      splash.transform.localPosition = pos;

      splash.speed = speedRange.Get();

      splash.scale = scaleRange.Get();

      splash.delay.SetRate(delayRange.Get());

      splash.duration = durationRange.Get();

      splash.sprite.color = Game.paintColor.SetAlpha(1f);

      splash.transform.localEulerAngles =
        splash.transform.localEulerAngles.SetZ(UnityEngine.Random.Range(0, 360));
      splash.Start();
    }
  }

  public void Prepare() {
    this.active = false;
    for (int i = 0; i < this.splashes.Length; i++) {
      this.splashes[i].transform.localScale = Vector3.zero;
    }
  }

  void Update() {
    // Space replays the effect from zero scale.
    if (Input.GetKeyDown(KeyCode.Space)) {
      Prepare();
      PerformSplash();
    }

    if (this.active) {
      for (int i = 0; i < this.splashes.Length; i++) {
        Splash s = this.splashes[i];

        // ready stays true once delay.Wait succeeds, until Splash.Start clears it.
        if (s.delay.Wait())
          s.ready = true;

        if (s.ready) {

          s.duration -= Time.deltaTime;

          if (s.duration < 0) {
            // Alpha eases toward 0 by a factor of deltaTime*3 per frame, approaching zero without
            // reaching it.
            s.sprite.color =
              s.sprite.color.SetAlpha(Mathf.Lerp(s.sprite.color.a, 0, Time.deltaTime * 3f));
          }

          s.transform.localScale =
            Vector3.Lerp(s.transform.localScale, new Vector3(s.scale, s.scale, s.scale), Time.deltaTime * s.speed);
        }
      }
      // Scheduled on every active frame; the first of these fires 3 s after the effect became
      // active and ends it.
      Invoke("Prepare", 3);
    }
  }
}

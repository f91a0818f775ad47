/*
 * Tutorial panel that loops a finger-tap hint until play is pressed. Init records the finger's
 * rest position and a start point offset along its up axis; Show re-enables the play button,
 * reveals it with the tap text after 0.1 s and starts the loop; pressing play hides the panel, has
 * the controller jump or turn, and unpauses the slide sound.
 */
using DynamicUI;
using HandyUtilities;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class TutorialScreen : DUIPanel {

  [Serializable]
  public sealed class Elements {
    [SerializeField] Button m_playButton = null;
    [SerializeField] RectTransform m_fingerRect = null;
    [SerializeField] RectTransform m_tapEffectRect = null;
    [SerializeField] Text m_tapToPlayText = null;

    public Button playButton { get { return m_playButton; } }
    public RectTransform fingerRect { get { return m_fingerRect; } }
    public RectTransform tapEffectRect { get { return m_tapEffectRect; } }
    public Text tapToPlayText { get { return m_tapToPlayText; } }
  }

  Vector3 travelFrom;
  Vector3 travelTo;

  public bool isTapping { get; private set; }

  [SerializeField] Elements m_elements = null;
  public Elements elements { get { return m_elements; } }

  public Text messageText;
  public bool jump;

  public float fingerTravelDistance = 30f;

  public override void Init() {
    base.Init();
    travelFrom = this.elements.fingerRect.localPosition + this.elements.fingerRect.up * this.fingerTravelDistance;
    travelTo = this.elements.fingerRect.localPosition;
    // The finger starts at rest and the tap effect at zero scale, so nothing shows before Tapping
    // runs.
    this.elements.fingerRect.localPosition = travelTo;
    this.elements.tapEffectRect.localScale = Vector3.zero;
    elements.playButton.onClick.AddListener(OnStartPress);
  }

  public void SetMessage(string msg) {
    this.messageText.text = msg;
  }

  void OnStartPress() {
    HideWithAnimation();
    Game.controller.slowDown = false;
    if (jump) {
      Game.controller.Jump();
    }
    else {
      Game.controller.Turn();
    }
    // Disabled so a second press is ignored until Show enables it again.
    this.elements.playButton.enabled = false;
    Game.sound.PlaySlide();
  }

  void StartRun() {
    Game.controller.HideRopes();
    Hide();
    Game.StartRun();
  }

  public override void Show() {
    this.elements.playButton.enabled = true;
   // Zero duration hides the text at once, so ShowTapText fades in from transparent.
   this.elements.tapToPlayText.CrossFadeAlpha(0, 0, true);
    base.Show();
    elements.playButton.gameObject.SetActive(false);
    Invoke("ShowTapText", 0.1f);
    StartCoroutine(Tapping(3));
  }

  public void ShowTapText() {
    elements.playButton.gameObject.SetActive(true);
    this.elements.tapToPlayText.CrossFadeAlpha(1, 0.1f, true);
  }

  public void Tap(float speed) {
    // Ignored while the finger is mid-press or the panel is inactive; otherwise the running loop
    // is stopped and restarted at the given speed.
    if (isTapping) return;
    if (!this.gameObject.activeSelf) return;
    StopAllCoroutines();
    StartCoroutine(Tapping(speed));
  }

  public Action onTap { get; set; }

  IEnumerator Tapping(float speed) {
    isTapping = true;
    float t = 0.05f;
    RectTransform tap = this.elements.tapEffectRect;
    float fingerT = 0;

    Vector3 from = travelFrom;
    Vector3 to = travelTo;

    while (fingerT <= 1) {
      this.elements.fingerRect.localPosition = Vector3.Lerp(from, to, fingerT);
      // Each pass covers the travel in 1/speed seconds, e.g. about 0.33 s at speed 3.
      fingerT += Time.deltaTime * speed;
      yield return null;
    }

    // onTap fires as the finger reaches its rest point, before the tap effect grows and shrinks in
    // two 0.05 s phases.
    if (onTap != null) onTap();

    while (t > 0) {
      t -= Time.deltaTime;
      float s = Helper.Remap(t, 0.5f, 0f, 0f, 1f);
      tap.localScale = new Vector3(s, s, s);
      yield return null;
    }
    t = 0.05f;
    while (t > 0) {
      t -= Time.deltaTime;
      float s = Helper.Remap(t, 0.5f, 0f, 1f, 0f);
      tap.localScale = new Vector3(s, s, s);
      yield return null;
    }

    fingerT = 0f;
    from = travelTo;
    to = travelFrom;
    while (fingerT <= 1) {
      this.elements.fingerRect.localPosition = Vector3.Lerp(from, to, fingerT);
      fingerT += Time.deltaTime * speed;
      yield return null;
    }
    // The animation loops forever at speed 3. isTapping is cleared once the next cycle has started,
    // so Tap can interrupt it.
    StartCoroutine(Tapping(3));
    isTapping = false;

    yield break;
  }
}

/*
 * Audio playback hub: Init attaches every AudioSource to the main camera object and starts the
 * looping layer tracks and slide loop, so it must run before any other method. Layers are mixed by
 * volume rather than started and stopped; Init needs at least three soundLayers because it sets
 * layer 0 to full and layers 1 and 2 to silent.
 */
using HandyUtilities;
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour {

  AudioSource m_musicSource;
  AudioSource m_effectSource;

  public AudioClip[] soundLayers;
  public AudioClip buttonTap;
  public AudioClip death;
  public AudioClip fallIntoPit;
  public AudioClip sliding;
  public AudioClip coin1;
  public AudioClip teleport;
  public AudioClip turn;
  public AudioClip[] pillars;
  public AudioClip jump;
  public AudioClip coinAnimation;

  public AudioSource[] soundLayersSources;
  AudioSource m_slideSource;

  public float layerVolume = 0.5f;

  public float volume { get; set; }

  public void Init() {
    GameObject cameraObj = Camera.main.gameObject;

    m_musicSource = cameraObj.AddComponent<AudioSource>();
    m_effectSource = cameraObj.AddComponent<AudioSource>();
    soundLayersSources = new AudioSource[soundLayers.Length];
    for (int i = 0; i < soundLayers.Length; i++) {
      soundLayersSources[i] = cameraObj.AddComponent<AudioSource>();
      soundLayersSources[i].clip = soundLayers[i];
      soundLayersSources[i].loop = true;
      soundLayersSources[i].Play();
    }
    m_slideSource = cameraObj.AddComponent<AudioSource>();
    m_slideSource.loop = true;
    m_slideSource.clip = sliding;
    m_slideSource.Play();

    Mute(Game.userData.mute);

    soundLayersSources[0].volume = 1f;
    soundLayersSources[1].volume = 0f;
    soundLayersSources[2].volume = 0f;

    volume = 1f;
  }

  public void PauseSlide() {
    m_slideSource.Pause();
  }

  public void PlaySlide() {
    m_slideSource.UnPause();
  }

  public void FadeLayerIn(int layer, float speed) {
    StartCoroutine(FadingLayer(layer, layerVolume, speed));
  }

  public void FadeLayerOut(int layer, float speed) {
    StartCoroutine(FadingLayer(layer, 0, speed));
  }

  /// <summary>
  /// MoveTowards lands exactly on the target, so the loop ends; e.g. speed 0.5 fading from 0 to 0.5
  /// takes one second. Two fades started on one layer both adjust its volume every frame.
  /// </summary>
  IEnumerator FadingLayer(int layer, float volume, float speed) {
    while (soundLayersSources[layer].volume != volume) {
      soundLayersSources[layer].volume = Mathf.MoveTowards(soundLayersSources[layer].volume, volume, Time.deltaTime * speed);
      yield return null;
    }
  }

  /// <summary>
  /// Effects scale by the master volume at play time, while music takes its volume once, inside
  /// PlayMusic.
  /// </summary>
  public void Play(AudioClip clip, float volume = 1) {
    m_effectSource.PlayOneShot(clip, this.volume * volume);
  }

  public void PlayMusic(AudioClip clip, float volume = 1) {
    m_musicSource.clip = clip;
    m_musicSource.volume = this.volume * volume;
    m_musicSource.loop = true;
    m_musicSource.Play();
  }

  public void Mute(bool mute) {
    m_musicSource.mute = mute;
    m_effectSource.mute = mute;
    m_slideSource.mute = mute;
    foreach (AudioSource layer in soundLayersSources)
      layer.mute = mute;
  }
}

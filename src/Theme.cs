/*
 * Colour set asset, created from the "Theme" asset menu, holding colours for path, pillars,
 * obstacles, paint, fog, camera, coins, arrow and UI, plus paired spill and top paint colours.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Theme")]
public class Theme : ScriptableObject {

  [System.Serializable]
  public class Gradient {
    public Color c1;
    public Color c2;
  }

  public Color path;
  public Color pillar;
  public Color obstacle0;
  public Color obstacle1;
  public Color paint;
  public Color fog;
  public Color camera;

  public Color coin;
  public Color arrow;

  [System.Serializable]
  public class SpillColor {
    public Color spill;
    public Color top;
  }

  public SpillColor[] paintColors;

  public Color uiMainColor = Color.white;

  public float offsetX = 1f;
}

/*
 * Pooled teleport object: visible while its GameObject is active, always ready to be picked, does
 * nothing when picked, and is deactivated on reset.
 */
using HandyUtilities.PoolSystem;
using UnityEngine;

public class Teleport : PooledObject<Teleport> {

  public Transform center;
  public Transform mesh;

  public override bool isVisible { get { return gameObject.activeSelf; } }

  public override Teleport Object { get { return this; } }

  public override void Init() {
    base.Init();
  }

  public override bool IsReadyToPick() {
    return true;
  }

  public override void Pick() {

  }

  public override void ResetObject() {
    SetActive(false);
  }
}

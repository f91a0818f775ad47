/*
 * A pooled coin placed along a rope, which spins and bobs while active. When collected it plays a
 * sound and deactivates so the pool can reuse it.
 */
using UnityEngine;
using HandyUtilities;
using HandyUtilities.PoolSystem;


public class Coin : PooledObject<Coin>
{
    public override bool isVisible { get { return true; } }
    public override Coin Object{ get { return this; } }
    public Transform mesh;
    public CurvedAnimation jumpAnim;
    public VisibilityChecker coinMesh;

    public float yPos = 0.491f;
    public float rotateSpeed = 170;

    /// <summary>
    /// The pool hands out only coins that are currently inactive.
    /// </summary>
    public override bool IsReadyToPick()
    {
        return !isActive;
    }

    public override void Pick()
    {
        SetActive(true);
        coinMesh.isVisible = false;
    }

    public void Animate()
    {
        // Spins the mesh about its local z axis at rotateSpeed degrees per second, and sets its
        // local height from the jump curve.
        mesh.Rotate(0,0,rotateSpeed * Time.deltaTime);
        float y = jumpAnim.Evaluate(Time.deltaTime);
        Vector3 epos = mesh.localPosition;
        epos.y = y;
        mesh.localPosition = epos;
    }

    public void Explode()
    {
        Game.sound.Play(Game.sound.coin1, 1f);
        SetActive(false);
    }

    /// <summary>
    /// Example: a rope of length 10 with normValue 0.25 puts the coin at local x 2.5, y 0.491
    /// (yPos) and z 0 on the rope.
    /// </summary>
    public void Place(RopeBase rope, float normValue)
    {
        jumpAnim.Start();
        cachedTransform.SetParent(rope.cachedTransform);
        Vector3 pos = cachedTransform.localPosition;
        pos.y = yPos;
        pos.z = 0;
        pos.x = rope.length * normValue;
        cachedTransform.localPosition = pos;
    }

    public override void ResetObject()
    {
        coinMesh.isVisible = false;
        SetActive(false);
    }
}

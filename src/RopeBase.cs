/*
 * Pooled rope segment whose m_rope child is scaled along local x to the rope length. Pooled
 * obstacles, coins, teleports and pillar transforms are parented to it at local x positions from 0
 * to length. The Hide methods park them far below or deactivate them. SetWidth and SetLength size
 * the segment, and Connect clears another rope and moves it to this rope's out point so it
 * continues from there.
 */
using HandyUtilities;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RopeBase : PoolSystem.PooledObject<RopeBase>
{
    /// <summary>
    /// Written only by SetLength, and used to turn fractions along the rope into local x positions
    /// and back.
    /// </summary>
    [SerializeField][ReadOnly] float m_length;
    [SerializeField] Transform m_in;
    [SerializeField] Transform m_out;
    [SerializeField] Transform m_rope;
    [SerializeField] Transform m_mesh;
    [SerializeField] Transform m_paintedRope;
    [SerializeField] Transform m_linesTransform;
    public int score;

    float m_width;
    List<Coin> childCoins = new List<Coin>(3);
    List<Transform> m_childObstacles = new List<Transform>(3);
    List<Transform> m_childCubes = new List<Transform>(3);
    public List<Transform> childSpills = new List<Transform>(5);
    /// <summary>
    /// Copy of the mesh scale with x forced to 10, refreshed on every meshSize assignment.
    /// </summary>
    Vector3 m_longMeshSize;
    Vector3 m_teleportPoimt;
    Teleport m_inTeleport;
    Teleport m_outTeleport;

    public float length
    {
        get { return m_length; }
    }

    public bool hasOstacles { get; private set; }

    /// <summary>
    /// Width is kept in the z component, which SetWidth, SetLength, obstacles and the painted rope
    /// all read.
    /// </summary>
    public Vector3 meshSize
    {
        get
        {
            return m_mesh.localScale;
        }
        set
        {
            m_mesh.localScale = value;
            m_longMeshSize = meshSize;
            m_longMeshSize.x = 10;
        }
    }

    public bool hasInTeleport { get; private set; }

    public bool hasOutTeleport { get; private set; }

    public bool tapped { get; set; }

    public List<Transform> childCubes
    {
        get { return m_childCubes; }
    }

    public List<Transform> childObstacles
    {
        get { return m_childObstacles; }
    }

    public Transform outPoint
    {
        get { return m_out; }
    }

    public Transform inPoint
    {
        get { return m_in; }
    }

    /// <summary>
    /// Replaces any serialized m_mesh reference with the first child of m_rope, so meshSize always
    /// scales that child.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_mesh = m_rope.GetChild(0);
    }

    /// <summary>
    /// Parents the object to this rope, sets its local x along the rope, sets its tilt about the
    /// local x axis, and activates it.
    /// </summary>
    void Place<T>(PoolSystem.PooledObject<T> obj, float xPos, float angle=0)
    {
        obj.cachedTransform.SetParent(cachedTransform);
        obj.cachedTransform.localPosition = new Vector3(xPos, 0f, 0f);
        obj.cachedTransform.localEulerAngles = new Vector3(angle, 0f, 0f);
        obj.SetActive(true);
    }

    /// <summary>
    /// Coins avoid obstacles. Two obstacles at x 4 and 10 on a length-20 rope give (4 + 3) / 20 =
    /// 0.35. One obstacle at 9 gives (9 + 1) / 20 = 0.5. Any other count while hasOstacles is set
    /// deactivates the coin without tracking it. With no obstacles, the fraction is random in 0.3
    /// to 0.6.
    /// </summary>
    public void PlaceCoin(Coin c)
    {
        if (hasOstacles)
        {
            if (m_childObstacles.Count == 2)
            {
                // Sorting reorders m_childObstacles in place, so later code sees them in ascending
                // x.
                m_childObstacles.Sort((o1, o2)=>
                {
                    return o1.localPosition.x.CompareTo(o2.localPosition.x);
                });
                float obstacle1Pos = m_childObstacles[0].localPosition.x;
                float obstacle2Pos = m_childObstacles[1].localPosition.x;
                float distance = obstacle2Pos - obstacle1Pos;
                c.Place(this, (obstacle1Pos + distance * .5f) / length);
                childCoins.Add(c);
            }
            else if (m_childObstacles.Count == 1)
            {
                c.Place(this, (m_childObstacles[0].localPosition.x + 1f) / length);
                childCoins.Add(c);
            }
            else
            {
                c.SetActive(false);
            }
        }
        else
        {
            childCoins.Add(c);
            c.Place(this, UnityEngine.Random.Range(0.3f, 0.6f));
        }
    }

    public void SetWidth(float w)
    {
        meshSize = new Vector3(meshSize.x, meshSize.y, w);
    }

    /// <summary>
    /// Maps normPos from the 0 to 1 range onto 0 to length before placing. The obstacle takes the
    /// rope's current width from meshSize.z.
    /// </summary>
    public void PlaceObstacle(Obstacle obstacle, float normPos)
    {
        hasOstacles = true;
        Place(obstacle, HandyUtilities.Helper.Remap(normPos, 0, 1, 0, length));
        m_childObstacles.Add(obstacle.cachedTransform);
        obstacle.SetWidth(meshSize.z);
    }

    /// <summary>
    /// Each obstacle is unparented and moved to y -1000 rather than deactivated. After that the
    /// list and flag are cleared.
    /// </summary>
    public void HideObstacles()
    {
        hasOstacles = false;
        for (int i = 0; i < m_childObstacles.Count; i++)
        {
            Hide(m_childObstacles[i], true);
        }
        m_childObstacles.Clear();
    }

    /// <summary>
    /// With hide false the transform stays parented and keeps its current y.
    /// </summary>
    void Hide(Transform t, bool hide)
    {
        if (hide)
        {
            t.SetParent(null);
        }

        t.position = t.position.SetY(hide?-1000:t.position.y);
    }

    public sealed override RopeBase Object
    {
        get
        {
            return this;
        }
    }

    public sealed override bool isVisible
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Puts the teleport at the rope's far end (x = length) and pushes outPoint 2 units along its
    /// right axis. Coins and obstacles on this rope are removed.
    /// </summary>
    public void PlaceTeleportIn(Teleport teleport)
    {
        m_inTeleport = teleport;
        hasInTeleport = true;
        Place(teleport, length);
        outPoint.position += outPoint.right * 2;
        teleport.cachedTransform.localEulerAngles = Vector3.zero;
        HideCoins();
        HideObstacles();
    }

    /// <summary>
    /// Puts the teleport at the rope's start (x = 0) and clears hasInTeleport, so a rope never
    /// reports both teleport flags from this call.
    /// </summary>
    public void PlaceTeleportOut(Teleport teleport)
    {
        cachedTransform.localPosition = cachedTransform.localPosition;
        hasOutTeleport = true;
        hasInTeleport = false;
        m_outTeleport = teleport;
        Place(teleport, 0);
        teleport.cachedTransform.localEulerAngles = Vector3.zero;
        HideCoins();
        HideObstacles();
    }

    /// <summary>
    /// Earlier pillars are unparented and parked at y -1000 before new ones are picked. Ropes of
    /// length 8 or less get none. Longer than 17, with a 40% chance, two pillars sit at 0.4 and 0.6
    /// of the length. Otherwise one sits at the middle.
    /// </summary>
    public void PlacePillars(PoolSystem.TransformPool pool)
    {
        for (int i=0; i < m_childCubes.Count; i ++)
        {
            m_childCubes[i].SetParent(null);
            m_childCubes[i].position = new Vector3(0, -1000, 0);
        }
        m_childCubes.Clear();

        if (length > 8)
        {
            Transform c1 = pool.Pick();
            c1.SetParent(cachedTransform);
            c1.localEulerAngles = Vector3.zero;
            float x = length * 0.5f;
            float y = -2.85f;
            // The z side flips on the local yaw. Length 20 at yaw 0 gives z = 10, and at yaw 320
            // gives z = -10.
            float z = cachedTransform.localEulerAngles.y < 315 ? x : -x;
            m_childCubes.Add(c1);

            if (length > 17 && UnityEngine.Random.value < 0.4f)
            {
                Transform c2 = pool.Pick();
                c2.SetParent(cachedTransform);
                c2.localEulerAngles = Vector3.zero;
                c1.localPosition = new Vector3(length * 0.4f, y, z);
                c2.localPosition = new Vector3(length * 0.6f, y, z);
                m_childCubes.Add(c2);
            }
            else
            {
                c1.localPosition = new Vector3(length * 0.5f, y, z);
            }
        }
    }

    /// <summary>
    /// Looks only at obstacles strictly ahead of the point on x, taking the nearest. A point at x 5
    /// with obstacles at 3 and 7 gives 2, which is below 2.4, so the result is true. With no
    /// obstacle ahead, MaxValue keeps the result false.
    /// </summary>
    public bool IsCloseToObstacle(Vector3 localPoint, float distance = 2.4f) 
    {
        float lastObstacleDistance = float.MaxValue;
        for (int i = 0; i < m_childObstacles.Count; i++)
        {
            Transform o = m_childObstacles[i];
            float d = (o.localPosition.x - localPoint.x);
            if (d > 0 && d < lastObstacleDistance)
            {
                lastObstacleDistance = d;
            }
        }

        return lastObstacleDistance < distance;
    }

    /// <summary>
    /// Scale x is normValue plus half the width, and the painted rope is offset back by half the
    /// width. A normValue of 0 or less moves it to y -1000. Width 1.5 and normValue 4 give scale x
    /// 4.75 at x -0.75.
    /// </summary>
    public void SetPaintedRopeScale(float normValue, bool lerp=false)
    {
        Vector3 scale = m_paintedRope.localScale;
        scale.x = normValue + meshSize.z * 0.5f;
        m_paintedRope.localScale = scale;
        m_paintedRope.localPosition = new Vector3(-meshSize.z * 0.5f, normValue > 0 ? 0 : -1000, 0);
    }

    /// <summary>
    /// The out point uses the width current at call time. Length 10 with width 1.5 puts m_out at
    /// 9.25 and the lines at 5. A later SetWidth does not move m_out.
    /// </summary>
    public void SetLength(float length)
    {
        m_length = length;
        m_rope.localScale = new Vector3(length,
            m_rope.localScale.y,
            m_rope.localScale.z);
        m_out.localPosition = new Vector3(length - meshSize.z * 0.5f,
            m_out.localPosition.y,
            m_out.localPosition.z);
        m_linesTransform.localPosition = new Vector3(length * 0.5f,
            m_linesTransform.localPosition.y,
            m_linesTransform.localPosition.z);
    }

    /// <summary>
    /// Coins are deactivated and dropped from the list. They are not reparented here.
    /// </summary>
    public void HideCoins()
    {
        if (childCoins.Count > 0)
        {
            for (int i = 0; i < childCoins.Count; i++)
            {
                childCoins[i].SetActive(false);
            }
            childCoins.Clear();
        }
    }

    /// <summary>
    /// Clears both flags even when no teleport object is held, then deactivates and forgets any
    /// held teleports.
    /// </summary>
    public void HideTeleport()
    {
        hasOutTeleport = false;
        hasInTeleport = false;
        if (m_inTeleport != null)
        {
            m_inTeleport.SetActive(false);
            m_inTeleport = null;
        }
        if (m_outTeleport != null)
        {
            m_outTeleport.SetActive(false);
            m_outTeleport = null;
        }
    }

    /// <summary>
    /// Sets the mesh x scale to 1 and centres it at 0.5 inside m_rope, whose own x scale carries
    /// the length.
    /// </summary>
    public void MakeMeshLong(bool isLong)
    {
        meshSize = new Vector3(1, meshSize.y, meshSize.z);
        m_mesh.localPosition = new Vector3(meshSize.x * 0.5f, m_mesh.localPosition.y, m_mesh.localPosition.z);
    }

    /// <summary>
    /// Prepares rope as the next segment. Both ropes take the controller's width of 1.5. The other
    /// rope's pillars, coins, teleports and obstacles are cleared, and it is placed at this rope's
    /// out point with its yaw mirrored (30 becomes -30). This rope's spills are detached. The
    /// method returns this rope, not the connected one.
    /// </summary>
    public RopeBase Connect(RopeBase rope)
    {
        Game.controller.ropeWidth = 1.5f;
        for (int i = 0; i < rope.childCubes.Count; i ++)
        {
            rope.childCubes[i].position = new Vector3(0, -1000, 0);
        }
        rope.SetWidth(Game.controller.ropeWidth);
        SetWidth(Game.controller.ropeWidth);

        rope.tapped = false;

        rope.m_childCubes.Clear();
        rope.HideCoins();
        rope.HideTeleport();
        rope.HideObstacles();
        rope.cachedTransform.position = m_out.position;
        rope.cachedTransform.localEulerAngles = new Vector3(0, cachedTransform.localEulerAngles.y * -1, 0);
        MakeMeshLong(!hasInTeleport);

        for(int i = 0; i < childSpills.Count; i ++)
        {
            childSpills[i].SetParent(null);
        }
        childSpills.Clear();

        return this;
    }

    /// <summary>
    /// Picking needs no setup, and IsReadyToPick always returns true, so the pool can hand out any
    /// instance.
    /// </summary>
    public override void Pick()
    {
    }

    public override bool IsReadyToPick()
    {
        return true;
    }

    /// <summary>
    /// Returning to the pool only deactivates the object. Its children and flags are left as they
    /// are.
    /// </summary>
    public override void ResetObject()
    {
        gameObject.SetActive(false);
    }
}

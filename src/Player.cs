/*
 * Player avatar: owns its rigidbody, the death and fall sequences, and two trail renderers that
 * alternate across teleports. Init caches components and builds the second trail from the first;
 * Prepare resets both for a new run. Before a teleport the trail in use is detached into the world
 * and the other trail's saved pose is restored; after it, the incoming trail is cleared and the
 * two swap roles. Kill and Drop each act once per run and finish through delayed Invoke calls by
 * method name.
 */
using UnityEngine;
using HandyUtilities;

public class Player : MonoBehaviour {
    public Sprite icon;
    public GameObject mesh;
    public Color color = Color.white;
    
    public TrailRenderer trail;
    public ParticleSystem particleTrail;

    TrailRenderer trailClone;

    public Transform meshContainer;
    public int cost = 100;
    public Rigidbody body { get; private set; }
    public bool dead { get; private set; }
    public bool dropped { get; private set; }
    public Vector3 meshSize { get; private set; }

    public Transform cachedTransform
    {
        get
        {
            return m_transform;
        }
    }

    Transform m_transform;
    RigidbodyPos[] m_derbies;
    float m_trailTime;
    Controller m_controller;

    HandyUtilities.PositionSaver m_trailPos;
    HandyUtilities.PositionSaver m_trailClonePos;
    bool m_usingTrailClone;

    public void Init(Controller controller)
    {
        m_controller = controller;
        m_trailTime = trail.time;
        body = GetComponent<Rigidbody>();
        m_transform = transform;
        dead = false;
        // Extents are half the collider's world-space box size at the moment Init runs.
        meshSize = GetComponent<BoxCollider>().bounds.extents;

        m_trailPos = new PositionSaver(trail.transform);

        // The clone is parented only long enough to copy the trail's local pose and capture it in
        // a PositionSaver, then it is detached.
        trailClone = Instantiate(trail);
        trailClone.transform.SetParent(cachedTransform);
        trailClone.transform.localPosition = trail.transform.localPosition;
        trailClone.transform.localRotation = trail.transform.localRotation;
        m_trailClonePos = new PositionSaver(trailClone.transform);
        trailClone.gameObject.SetActive(false);

        trail.gameObject.SetActive(false);

        trailClone.transform.SetParent(null);

        particleTrail = GetComponentInChildren<ParticleSystem>(true);
    }

    public void BeforeTeleport()
    {
        // When m_usingTrailClone is false, trail is the one in use: it is left in world space and
        // the clone's saved pose is restored.
        if (!m_usingTrailClone) {
            trail.transform.SetParent(null);
            m_trailClonePos.Restore();
        }
        else {
            trailClone.transform.SetParent(null);
            trail.Clear();
            m_trailPos.Restore();
        }
        if (particleTrail)
        {
            var emission = particleTrail.emission;
            emission.enabled = false;
        }
    }

    void OnCollisionEnter(Collision c)
    {
        // Touching any object on the Ground layer while alive kills the player.
        if (!dead && c.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            Kill(true);
        }
    }

    public void AfterTeleport()
    {
        if (!m_usingTrailClone) {
            // Clears the trail that takes over, dropping the points it still holds, then flips
            // which trail is in use.
            trailClone.Clear();
        }
        else {
            trail.Clear();
        }
        m_usingTrailClone = !m_usingTrailClone;
        
        if (particleTrail)
        {
            var emission = particleTrail.emission;
            emission.enabled = true;
        }
    }

    public void OnTurn(Vector3 rot)
    {
        if (particleTrail)
        {
            particleTrail.startRotation3D = rot;
        }
    }

    public void Kill(bool explode)
    {
        // Repeat calls do nothing until Prepare resets dead; one second later EndGame reports the
        // death through Game.KillPlayer.
        if (dead)
        {
            return;
        }
        Game.sound.PauseSlide();
        mesh.SetActive(false);
        Game.controller.killSplash.Play(cachedTransform.position);
        body.isKinematic = true;
        dead = true;

        Game.sound.Play(Game.sound.death, 1f);

        Invoke("EndGame", 1f);
    }

    void EndGame()
    {
        Game.KillPlayer();
    }

    public void Drop()
    {
        // The now non-kinematic body is pushed along its right axis with random torque; BlowUp
        // kills it one second later, so Game.KillPlayer runs about two seconds after the drop
        // unless a ground hit kills it sooner.
        if (dropped)
        {
            return;
        }
        Game.sound.PauseSlide();
        body.isKinematic = false;
        body.AddForce(cachedTransform.right * 500);
        body.AddTorque(Geometry.RandomVector3(100, 500));
        dropped = true;

        Game.sound.Play(Game.sound.fallIntoPit, 1f);

        Invoke("BlowUp", 1f);
    }

    void BlowUp()
    {
        Kill(true);
    }

    /// <summary>
    /// The particle trail is disabled while state and trail poses are restored, then re-enabled;
    /// trail time returns to the value cached in Init.
    /// </summary>
    public void Prepare()
    {
        if (particleTrail)
        {
            particleTrail.gameObject.SetActive(false);
        }

        m_usingTrailClone = false;

        body.isKinematic = true;
        dead = false;
        dropped = false;
        trail.time = m_trailTime;

        trail.Clear();
        trailClone.Clear();
        mesh.SetActive(true);
        meshContainer.localScale = Vector3.one;

        m_trailClonePos.Restore();
        m_trailPos.Restore();
        trailClone.transform.SetParent(null);
        if (particleTrail)
        {
            particleTrail.gameObject.SetActive(true);
        }
    }
}

/*
 * Simulates a physics unicycle run. Init snapshots the starting poses and joints, and Prepare
 * restores them for each new attempt. FixedUpdate pushes the wheel from touch or keyboard input
 * and tracks distance as the x position of scoreMeasurer. Crash breaks the joints, and once the
 * frame slows, the score is counted once and saved. Update keeps the camera, pedals and ropes
 * following the wheel, while Rope, RigidbodyPos and ReusableHingeJoint follow a target, reset a
 * body and rebuild a hinge.
 */
using UnityEngine;

public class Unicycle : MonoBehaviour 
{
	public Rigidbody wheel;
	public float wheelSpeed = 100;

	public float frameSpeed = 100;

	public ProceduralGround ground;
	public Rigidbody frame;
	public Rigidbody seat;
	public TextMesh distanceText;
	public Transform frameCenterOfMass;
	public Transform pedals;
	public Transform scoreMeasurer;
    public Milestone lastScoremilestone;
    public Milestone hightscoreMilestone;

    public Rope leftRope;
    public Rope rightRope;
    
    ReusableJoint seatHinge;
    ReusableHingeJoint wheelHinge;
    Vector3 camOffset;

    bool crashed;
    bool scoreCounted;
    float distance;
    float lastScore;

    RigidbodyPos framePos;
    RigidbodyPos seatPos;
    RigidbodyPos wheelPos;

    void Start() { Init(); }

    /// <summary>
    /// The snapshots are taken before the first Prepare, so every later reset returns to the
    /// scene's starting poses and joint settings.
    /// </summary>
    public void Init()
    {
        wheelHinge = new ReusableHingeJoint(wheel.GetComponent<HingeJoint>());
        seatHinge = new ReusableJoint(seat.GetComponent<FixedJoint>());
        frame.centerOfMass = frameCenterOfMass.localPosition;
        // camOffset stays fixed from here on; Prepare and Update both place the camera at the
        // wheel's position plus this offset.
        camOffset = Camera.main.transform.position - wheel.transform.position;
        wheel.centerOfMass = Vector3.zero;
		Application.targetFrameRate = 60;

        wheelPos = new RigidbodyPos(wheel);
        framePos = new RigidbodyPos(frame);
        seatPos = new RigidbodyPos(seat);

        leftRope.Init(wheel.transform);
        rightRope.Init(wheel.transform);
        Prepare();
    }

    public void Prepare()
    {
		wheelPos.Restore ();
		framePos.Restore ();
		seatPos.Restore ();

        Camera.main.transform.position = wheel.transform.position + camOffset;
        
        wheelHinge.Restore();
        seatHinge.Restore();
        crashed = false;

        
        // The highscore marker appears only once a highscore exists. The last-score marker is
        // hidden when there is no last score or when it equals the highscore.
        if (Game.userData.highscore != 0)
        {
            hightscoreMilestone.Set(Game.userData.highscore);
        }
        else
        {
            hightscoreMilestone.gameObject.SetActive(false);
        }

        if (lastScore != 0 && lastScore != Game.userData.highscore)
        {
            lastScoremilestone.Set(lastScore);
        }
        else
        {
            lastScoremilestone.gameObject.SetActive(false);
        }


        // Clearing scoreCounted lets FixedUpdate measure distance again for the new attempt.
        scoreCounted = false;

		// Restore runs first, so the 2-unit lift in world space never stacks over repeated resets.
		wheel.transform.Translate (Vector3.up * 2, Space.World);
		frame.transform.Translate (Vector3.up * 2, Space.World);
		seat.transform.Translate (Vector3.up * 2, Space.World);
    }

    public void Crash()
    {
        wheelHinge.Break();
        seatHinge.Break();
        crashed = true;
    }

    /// <summary>
    /// Runs once per run. Setting scoreCounted freezes distance, and the run's distance is added to
    /// the lifetime total before saving.
    /// </summary>
    void CountScore()
    {
        if (Game.userData.highscore < distance) Game.userData.highscore = distance;
        scoreCounted = true;
        lastScore = distance;
        Game.userData.totalMetersTravelled += distance;
        Game.SaveGame();
    }


    void Update()
	{
        Camera.main.transform.position = wheel.transform.position + camOffset;

        pedals.position = wheel.transform.position;
        Vector3 euler = pedals.localEulerAngles;
        // The pedals copy the wheel's x and y angles and turn in z against horizontal speed, e.g. 3
        // degrees per frame at 2 units/s.
        Vector3 wheelEuler = wheel.transform.localEulerAngles;
        euler.x = wheelEuler.x;
        euler.y = wheelEuler.y;
        euler.z -= wheel.velocity.x * 1.5f;
        pedals.localEulerAngles = euler;
        leftRope.Update();
        rightRope.Update();



        // Space resets the rider at any time, including in the middle of a run.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Prepare();
            return;
        }

    }


    /// <summary>
    /// A touch on the left half gives -1 and one on the right half gives 1; touches on both halves,
    /// or none, give 0. Screen.width / 2 is integer division, e.g. 1081 gives 540, and a touch
    /// exactly on that line counts for neither half.
    /// </summary>
    float GetTouchAxis()
    {
        float axis = 0;

        bool left = false;
        bool right = false;

        for (var i = 0; i < Input.touchCount; i++)
        {
            var t = Input.GetTouch(i);


            if (t.position.x < Screen.width / 2)
            {
                left = true;
            }

            if (t.position.x > Screen.width / 2)
            {
                right = true;
            }
        }


        if (left)
        {
            axis = -1;
        }


        if (right)
        {
            axis = 1;
        }

        if ((left && right) || (!left && !right))
        {
            axis = 0;
        }

        return axis;
    }

	void FixedUpdate()
	{
        if (!scoreCounted)
        {
            
            float newDist = scoreMeasurer.position.x;
            if (newDist != distance)
            {
                distance = newDist;
                // Shown with two decimals, e.g. 12.3 becomes "12.30 m".
                distanceText.text = string.Format("{0:0.00} m", distance);

            }
        }


        if (!crashed)
        {
            
            distanceText.transform.position = new Vector3(scoreMeasurer.position.x, distanceText.transform.position.y, distanceText.transform.position.z);
            float ax = Application.isMobilePlatform ? GetTouchAxis() : Input.GetAxisRaw("Horizontal");
            // Inside FixedUpdate, Time.deltaTime is the fixed step. With wheelSpeed 100 and a 0.02
            // s step, the force is 32 along x per input unit plus a constant -50 downward.
            wheel.AddForce(new Vector3(ax * wheelSpeed * Time.deltaTime * 16, -2500 * Time.deltaTime, 0));
        }
        else if (!scoreCounted)
        {
            // After a crash, the score waits until the frame's x velocity drops to 0.5 or less, so
            // distance keeps updating while the frame slides.
            if (frame.velocity.x <= .5f)
            {
                CountScore();
            }
        }
    }

}



/// <summary>
/// Makes a rope root follow a target at its starting offset, with y clamped, and tilts it by the
/// target's depth. With the default clamps of -15 and 0, an angle of -20 becomes -15, and dir -1
/// then mirrors it to 15.
/// </summary>
[System.Serializable]
public class Rope
{
    public Transform root;
    public float dir = 1;
    public float maxAngle = 15;
    public float minAngle = -15;
    public float maxDepth = 3;
    public float minDepth;
    public float maxYPos = -3;
    public float defYPos;
    public float minAngleClamp = -15;
    public float maxAngleClamp;
    public float yOffset = 5;

    Vector3 offset;
    Transform target;

    public void Init(Transform target)
    {
        this.target = target;
        offset = target.position - root.position;
    }

    public void Update()
    {
        Vector3 pos = target.position - offset;
        // Mathf.Clamp needs maxYPos at or below defYPos, as the defaults of -3 and 0 are.
        pos.y = Mathf.Clamp(pos.y, maxYPos, defYPos);
        root.position = pos;
        Vector3 euler = root.eulerAngles;
        // root.position.y + offset.y equals the target's height until the clamp above engages.
        euler.z = HandyUtilities.Helper.Remap(root.position.y + offset.y, minDepth, maxDepth, minAngle, maxAngle);
        euler.z = Mathf.Clamp(euler.z, minAngleClamp, maxAngleClamp);
        euler.z *= dir;

        root.eulerAngles = euler;
    }
}

/// <summary>
/// Snapshots a body's local position, rotation and kinematic flag at construction. Restore makes
/// the body kinematic while writing them back, then reinstates the saved flag.
/// </summary>
class RigidbodyPos
{
    public Vector3 position { get; private set; }
    public Vector3 euler { get; private set; }
    public Rigidbody body { get; private set; }
    public Transform transform { get; private set; }

    bool m_kinematic;

    public RigidbodyPos(Rigidbody body)
    {
        transform = body.transform;
        position = transform.localPosition;
        euler = transform.localEulerAngles;
        this.body = body;

        m_kinematic = body.isKinematic;

    }

    public void Restore()
    {
        body.isKinematic = true;
        transform.localPosition = position;
        transform.localEulerAngles = euler;
        body.isKinematic = m_kinematic;
    }
}

/// <summary>
/// Adds the hinge's limits and motor to the base joint state, and reapplies them only when the base
/// Restore reports success.
/// </summary>
public class ReusableHingeJoint : ReusableJoint
{
    JointMotor m_motor;
    JointLimits m_limits;

    public ReusableHingeJoint(HingeJoint hinge) : base(hinge)
    {
        m_limits = hinge.limits;
        m_motor = hinge.motor;
    }

    public override bool Restore()
    {
        if (base.Restore())
        {
            HingeJoint hingeJoint = (HingeJoint)joint;
            hingeJoint.limits = m_limits;
            hingeJoint.motor = m_motor;

            return true;
        }

        return false;
    }
}

using UnityEngine;

/// <summary>
/// A joint that can be broken and put back: it remembers its body, the body it connects to and
/// its kind, so Restore can add a new joint of the same kind after Break removed it.
/// </summary>
public class ReusableJoint
{
    public Joint joint { get; private set; }

    GameObject m_body;
    Rigidbody m_connectedBody;
    bool m_hinge;

    public ReusableJoint(Joint joint)
    {
        this.joint = joint;
        m_body = joint.gameObject;
        m_connectedBody = joint.connectedBody;
        m_hinge = joint is HingeJoint;
    }

    /// <summary>
    /// Returns false, and does nothing, while the joint is still in place.
    /// </summary>
    public virtual bool Restore()
    {
        if (joint != null)
        {
            return false;
        }

        joint = m_hinge ? (Joint)m_body.AddComponent<HingeJoint>() : m_body.AddComponent<FixedJoint>();
        joint.connectedBody = m_connectedBody;
        return true;
    }

    public void Break()
    {
        Object.Destroy(joint);
    }
}

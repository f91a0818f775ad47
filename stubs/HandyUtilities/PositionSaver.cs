// Stand-in for HandyUtilities (an outside utility package, not in this repo): PositionSaver, which
// records a transform's parent and local pose so it can be put back later.
using UnityEngine;

namespace HandyUtilities
{
    public class PositionSaver
    {
        Transform m_transform;
        Transform m_parent;
        Vector3 m_localPosition;
        Quaternion m_localRotation;
        Vector3 m_localScale;

        public PositionSaver(Transform t)
        {
            m_transform = t;
            m_parent = t.parent;
            m_localPosition = t.localPosition;
            m_localRotation = t.localRotation;
            m_localScale = t.localScale;
        }

        /// <summary>Puts the transform back under its saved parent with its saved local pose.</summary>
        public void Restore()
        {
            m_transform.SetParent(m_parent);
            m_transform.localPosition = m_localPosition;
            m_transform.localRotation = m_localRotation;
            m_transform.localScale = m_localScale;
        }
    }
}

using UnityEngine;

/// <summary>
/// The ground (a collider on the Ground layer) below the paths: it keeps its height from the scene
/// and follows its target in x and z, so whatever falls off near the target lands on it.
/// </summary>
public class ProceduralGround : MonoBehaviour
{
    Transform m_transform;
    Transform m_target;

    public void Init()
    {
        m_transform = transform;
    }

    public void Prepare(Transform target)
    {
        m_target = target;
        Follow();
    }

    void LateUpdate()
    {
        if (m_target != null)
        {
            Follow();
        }
    }

    void Follow()
    {
        Vector3 pos = m_target.position;
        pos.y = m_transform.position.y;
        m_transform.position = pos;
    }
}

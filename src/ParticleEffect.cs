/*
 * Serializable wrapper around one ParticleSystem: Play and Emit first move its transform to a
 * world position, then play it or emit the given count, and Reset restarts it by turning its
 * GameObject off and on.
 */
using UnityEngine;

[System.Serializable]
public class ParticleEffect {
    [SerializeField]
    private ParticleSystem m_particleSystem;

    Transform m_transform;

    bool m_cached;

    public void Play(Vector3 position)
    {
        Cache();
        m_transform.position = position;
        m_particleSystem.Play();
    }

    void Cache()
    {
        if (!m_cached)
        {
            m_transform = m_particleSystem.transform;
        }
    }

    public void Reset()
    {
        m_particleSystem.gameObject.SetActive(false);
        m_particleSystem.gameObject.SetActive(true);
    }

    public void Emit(Vector3 position, int amount)
    {
        Cache();
        m_transform.position = position;
        m_particleSystem.Emit(amount);
    }
}

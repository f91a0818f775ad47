/*
 * Every frame, rotates by axis times speed in degrees per second, scaled by the frame time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    Transform m_transform;
    public float speed = 10;
    public Vector3 axis = Vector3.left;

    void Start()
    {
        m_transform = transform;
    }

    private void Update()
    {
        m_transform.Rotate(axis * Time.deltaTime * speed);
    }
}

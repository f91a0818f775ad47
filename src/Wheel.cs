/*
 * Roll pushes the body along x by dir times speed and records its z angular velocity in v.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
    Rigidbody m_body;

    public float v;
	void Start ()
    {
        m_body = GetComponent<Rigidbody>();
	}
	
	public void Roll(float speed, float dir)
    {
        v = m_body.angularVelocity.z;
        m_body.AddForce(new Vector3(dir * speed, 0, 0));
    }
}

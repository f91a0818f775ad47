/*
 * Shows a distance marker: Set activates it, writes x as metres with two decimals (3.5 gives "3.50
 * m") and moves it to that x.
 */
using UnityEngine;

public class Milestone : MonoBehaviour {
    public TextMesh text;

    Transform m_transform;

    // Use this for initialization
    void Start () {
        m_transform = transform;
    }
	
	public void Set(float x)
    {
        gameObject.SetActive(true);
        text.text = string.Format("{0:0.00} m", x);
        m_transform.position = new Vector3(x, m_transform.position.y, m_transform.position.z);
    }
}

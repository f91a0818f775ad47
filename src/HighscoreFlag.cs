/*
 * Holds the references for a highscore flag. Init snapshots every child Rigidbody, so Hide can
 * restore them before parking the flag at y = -1000. SetText writes the score into the text mesh.
 */
using UnityEngine;
using UnityEngine.UI;
using HandyUtilities;

public class HighscoreFlag : MonoBehaviour
{
    public CurvedAnimation anim;
    public CurvedAnimation scaleAnim;

    public Number3D number;

    Transform flagRoot;
    public float rotationSpeed = 180f;
    public Text[] texts;

    Transform m_transform;
    public Transform cachedTransform { get { return m_transform; } }

    Vector3 m_targetPos;
    Vector3 m_dropPos;
    public float dropHeight = 10f;
    public TextMesh textMesh;

    bool m_placed;
    public bool dropped;

    RigidbodyPos[] m_bodies;
    System.Action onPlace = () => { };

    /// <summary>
    /// Must run before Hide or cachedTransform: it caches the transform and the RigidbodyPos
    /// snapshots that Hide restores.
    /// </summary>
    public void Init()
    {
        flagRoot = textMesh.transform;
        m_transform = transform;

        var bodies = GetComponentsInChildren<Rigidbody>();
        m_bodies = new RigidbodyPos[bodies.Length];
        for (int i = 0; i < bodies.Length; i++)
        {
            m_bodies[i] = new RigidbodyPos(bodies[i]);
        }
    }

    public void Hide()
    {
        foreach (var c in m_bodies)
            c.Restore();
        cachedTransform.position = new Vector3(0f, -1000f, 0f);
    }

    void Update()
    {
    }

    public void SetText(int score, float dir)
    {
        textMesh.text = score.ToString();
    }

    public void Drop()
    {
    }

    public void Place(Vector3 point, Vector3 euler, System.Action onPlace)
    {
    }
}

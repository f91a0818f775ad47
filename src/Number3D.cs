/*
 * Draws an integer as 3D digit meshes taken from a fixed pool. Awake creates capacity hidden
 * copies of prefab under this transform. Set hides them all, then gives the first digit-count
 * copies the mesh for their digit and lays them out along x.
 */
using UnityEngine;

public class Number3D : MonoBehaviour {
    public int capacity = 20;
    public MeshFilter prefab;
    public Mesh[] meshes;
    public float spacing = 1f;
    public float letterWidth = 1f;
    public int currentNum = 12;

    MeshFilter[] m_pools;

    void Awake()
    {
        m_pools = new MeshFilter[capacity];

        for (int i=0; i < m_pools.Length; i++)
        {
            MeshFilter go = Instantiate(prefab);
            go.transform.SetParent(transform);
            go.gameObject.SetActive(false);
            go.transform.localEulerAngles = Vector3.zero;
            m_pools[i] = go;
        }
    }

    /// <summary>
    /// Preconditions: number must be non-negative, since "-" makes Int32.Parse throw; it may have
    /// at most capacity digits; and meshes must hold one mesh for each digit 0 to 9.
    /// </summary>
    public void Set(int number,float dir)
    {
        for(int i = 0; i< m_pools.Length; i++)
        {
            m_pools[i].gameObject.SetActive(false);
        }

        string numStr = number.ToString();

        float totalW = 0;

        float sumW = 0;

        for(int i = 0; i< numStr.Length; i++)
        {
            int num = System.Int32.Parse(numStr[i].ToString());
            var filter = m_pools[i];
            filter.sharedMesh = meshes[num];
            filter.gameObject.SetActive(true);

            // Trace for 12 with both meshes 1 wide and spacing 1: digit 0 at x 0, totalW becomes
            // 0.5, digit 1 at x -0.5, sumW 2; the second loop then adds 1, leaving x at 1 and 0.5.
            var pos = Vector3.left * totalW;
            totalW += (filter.sharedMesh.bounds.size.x * -.5f);

            if (i > 0)
            {
                sumW += (filter.sharedMesh.bounds.size.x + spacing);
            }
            totalW += spacing;

            filter.transform.localPosition = pos;
        }

        for (int i = 0; i < numStr.Length; i++)
        {
            var filter = m_pools[i];
            filter.transform.localPosition -= (Vector3.left * (sumW * .5f));
        }
    }
}

using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    public List<Level> levels = new List<Level>();
}

[System.Serializable]
public class Level
{
    [HideInInspector]
    public int index;
    /// <summary>
    /// Preallocates capacity for 1000 chunks per level. The count still starts at 0.
    /// </summary>
    public List<PathChunk> paths = new List<PathChunk>(1000);
}

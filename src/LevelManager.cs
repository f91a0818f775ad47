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

/// <summary>
/// One path of a level: its length and the obstacles placed on it. A struct, so the pre-sized
/// entries of Level.paths read past the generated ones are zeroes, not nulls.
/// </summary>
[System.Serializable]
public struct PathChunk
{
    public float length;
    public int obstacleCount;
    public int obstacleIndex;
}

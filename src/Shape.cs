/*
 * Serializable shape entry. Spawn instantiates the prefab, initializes it with the game
 * controller, and leaves the instance inactive.
 */
using System;
using UnityEngine;

[Serializable]
public class Shape
{
    public Player prefab;
    public bool unlocked;

    public Player spawnedPlayer { get; private set; }

    public int index { get; set; }

    public void Spawn()
    {
        spawnedPlayer = UnityEngine.Object.Instantiate(prefab);
        spawnedPlayer.Init(Game.controller);
        spawnedPlayer.gameObject.SetActive(false);
    }
}

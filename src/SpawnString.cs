using PathologicalGames;
using UnityEngine;

public enum SpawnStringType
{
    TileRow,
    LongTileSoundSpot
}

/// <summary>
/// Spawns the game scene's pooled prefabs by the name of their type.
/// </summary>
public class SpawnString
{
    public static GameObject Spawn(SpawnStringType type)
    {
        return PoolManager.TilePool.Spawn(type.ToString()).gameObject;
    }
}

using UnityEngine;

/// <summary>
/// Spawn tables per floor: spawns[floor]. Needs at least as many entries as the map has floors.
/// </summary>
[CreateAssetMenu(fileName = "WorldSpawnAsset", menuName = "Assets/WorldSpawnAsset")]
public class WorldSpawnAsset : ScriptableObject
{
    public FloorSpawnAsset[] spawns;
}

/*
 * Sprinkler item data: an interval in game hours, x and y sizes and a diagonal flag.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Sprinkler.", menuName = "Assets/SprinklerAsset")]
public class SprinklerAsset : ItemAsset
{
    [Header("Game hour")]
    public ObscuredInt interval;
    public ObscuredInt xSize;
    public ObscuredInt ySize;
    public ObscuredBool diagonal;

}

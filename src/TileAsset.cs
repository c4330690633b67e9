/*
 * Tile item that records which brush type it fills with.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Tile.", menuName = "Assets/TileAsset")]
public class TileAsset : ItemAsset
{
    public BrushType fillType;

}

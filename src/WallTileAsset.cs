using UnityEngine;

/// <summary>
/// Builds a wall or door brush on the object layer; the wall's tiles point back at this asset.
/// </summary>
[CreateAssetMenu(fileName = "WallTile.", menuName = "Assets/WallTileAsset")]
public class WallTileAsset : ItemAsset
{
    public WallBrushType fillType;
}

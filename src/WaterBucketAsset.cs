using UnityEngine;

/// <summary>
/// An empty bucket; used on water it becomes waterFilled, on swamp water swampFilled.
/// </summary>
[CreateAssetMenu(fileName = "Bucket.", menuName = "Assets/WaterBucketAsset")]
public class WaterBucketAsset : ItemAsset
{
    public ObjectAsset waterFilled;
    public ObjectAsset swampFilled;
}

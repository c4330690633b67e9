/*
 * Storage item data: a slot count that defaults to 5 and a Y buffer for displayed items.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Storage.", menuName = "Assets/StorageAsset")]
public class StorageAsset : ItemAsset
{
    [SerializeField] ObscuredInt slots = 5;
    public float displayItemYBuffer;
    

    public int Slots { get { return slots; } }

}

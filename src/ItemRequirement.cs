/*
 * One ingredient: an item and how many are needed, read through Quantity.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public struct ItemRequirement
{
    public ObjectAsset item;
    public ObscuredInt quantity;

    public int Quantity { get { return quantity; } }
}

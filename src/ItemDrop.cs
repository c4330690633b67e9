/*
 * One drop entry; MinQty and MaxQty turn unset or non-positive bounds into 1.
 */
using UnityEngine;


[System.Serializable]
public struct ItemDrop
{
    public ObjectAsset item;
    public float chance;
    public bool unique;
    public bool always;
    public int minQty;
    public int maxQty;


    public int MinQty { get { return minQty > 0 ? minQty : 1; } }

    public int MaxQty { get { return maxQty > 0 ? maxQty : 1; } }
}

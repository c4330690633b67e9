/*
 * Nested inspector data: each element of days is a SpinSet listing GiftSlots. Each slot pairs an
 * object asset with an obscured quantity and a never flag, read through Qty and Never.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "GiftsSpinnerAsset.", menuName = "Items/GiftsSpinnerAsset")]
public class GiftsSpinnerAsset : ScriptableObject
{
    public SpinSet[] days;

    [System.Serializable]
    public struct SpinSet
    {
        public GiftSlot[] gifts;
    }

    [System.Serializable]
    public struct GiftSlot
    {
        public ObjectAsset gift;
        public ObscuredInt qty;
        public ObscuredBool never;

        public bool Never
        {
            get
            {
                return never;
            }
        }

        public int Qty
        {
            get
            {
                return qty;
            }
        }
    }
}

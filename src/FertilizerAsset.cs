/*
 * Item asset with fertilizer settings: a stage flag, a time increase and a yield multiplier, the
 * last two read back as plain int.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using rds;
using UnityEngine;

[CreateAssetMenu(fileName = "FertilizerAsset.", menuName = "Assets/FertilizerAsset")]
public class FertilizerAsset : ItemAsset
{
    public ObscuredBool increaseStage;
    public ObscuredInt increaseTime;
    public ObscuredInt yieldMultiplier;

    public int YieldMultiplier
    {
        get
        {
            return yieldMultiplier;
        }
    }

    public int IncreaseTime
    {
        get
        {
            return increaseTime;
        }
    }
}

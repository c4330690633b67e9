/*
 * Serializable wave data: unit assets and a count, plus reward items and a reward count, read
 * through plain int properties.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public struct ArenaWave
{
	public UnitAsset[] units;
	public ObscuredInt count;
    public int Count {
        get {
            return count;
        }
    }
    public ObjectAsset[] rewards;
    public ObscuredInt rewardCount;
    public int RewardCount {
        get {
            return rewardCount;
        }
    }
}

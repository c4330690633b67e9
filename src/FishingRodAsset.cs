/*
 * Tool asset with two bonus values, extra catches and extra XP, both defaulting to 0 and read back
 * as plain int.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Tool.FishingRod.", menuName = "Assets/FishingRodAsset")]
public class FishingRodAsset : ToolAsset
{
    [SerializeField]
    private ObscuredInt extraCatches = 0;
    [SerializeField]
    private ObscuredInt extraXP = 0;

    public int ExtraXP
    {
        get
        {
            return extraXP;
        }
    }

    public int ExtraCatches
    {
        get
        {
            return extraCatches;
        }
    }
}

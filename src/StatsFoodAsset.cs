/*
 * Food item that adds a permaHp value, read back as an int through PermaHP.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "StatsFood.", menuName = "Assets/StatsFoodAsset")]
public class StatsFoodAsset : FoodAsset
{
    public ObscuredInt permaHp;

    public int PermaHP { get { return permaHp; } }

}

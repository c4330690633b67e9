/*
 * Item that names one object asset to summon.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SummonerAsset.", menuName = "Assets/SummonerAsset")]
public class SummonerAsset : ItemAsset
{
    public ObjectAsset toSummon;

}

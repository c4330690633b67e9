/*
 * Holds the stats event assets together in one list.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StatsEventAssetList", menuName = "Items/StatsEventList")]
public class StatsEventAssetList : ScriptableObject
{
    public StatsEventAsset[] items;
}

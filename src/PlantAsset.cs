/*
 * Seed item data describing where a plant can be planted, its growth stages and what harvesting
 * yields.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Seed.", menuName = "Assets/PlantAsset")]
public class PlantAsset : ItemAsset
{
    [System.Serializable]
    public struct PlantStage
    {
        /// <summary>
        /// Time in game hours; the header on stages says the length of an hour is set by the time
        /// controller.
        /// </summary>
        public ObscuredInt time; // time hour
        public Sprite sprite;

        public int Time { get { return time; } }
    }

    public BrushType plantedOn;
    public ObscuredBool canPlantOnWetTilled;
    public ObscuredInt harvestQty = 1;
    public ObscuredFloat seedDropChance = 0.1f;

    public ObjectAsset harvestItem;
    public ObjectAsset[] randomHarvestItem;

    public MapFloorObjectTile tileOnHarvest;

    public ObscuredBool canWalkOn;
    public ObscuredBool deadOnHarvest;
    public ObscuredInt replantAtStage;

    public BrushType growOn;

    [Header("Time Hour, the Hour duration is defined by time controller")]
    public PlantStage[] stages;

    public float SeedDropChance { get { return seedDropChance; } }
    public int HarvestQty { get { return harvestQty; } }
    public int ReplantAtStage { get { return replantAtStage; } }
    public bool CanWalkOn { get { return canWalkOn; } }
    public bool CanPlantOnWetTilled { get { return canPlantOnWetTilled; } }
    public bool DeadOnHarvest { get { return deadOnHarvest; } }

    public ObjectAsset RandomHarvestItem
    {
        get
        {
            // Random.Range with ints excludes the upper bound, so each index from 0 to Length - 1
            // can be picked; an empty array makes index 0 out of range and throws.
            return randomHarvestItem[UnityEngine.Random.Range(0, randomHarvestItem.Length)];
        }
    }
}

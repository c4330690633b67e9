/*
 * Data for a map tile: its brush and tile type, what digging can turn it into, and what it drops.
 * OnEnable builds a loot table from drops once, DigTo picks the brush to dig to, and DropItems
 * rolls the table and spawns each result on the map with quantity 1.
 */
using UnityEngine;
using rds;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "TileMapTileAsset", menuName = "Assets/TileMapTileAsset")]
public class TileMapTileAsset : ItemAsset
{
    [SerializeField] ObscuredInt minPowerRequired = -1;

    public BrushType myBrush;
    public TypeTile myTile;
    public BrushChance[] digToBrush;
    public ObscuredBool diggable;

    [Header("Drops")]
    public ObscuredInt minDrop;
    public ObscuredInt maxDrop;
    public ItemDrop[] drops;
    public RDSTable lootTable;
    List<IRDSObject> result;

    public int MinPowerRequired { get { return minPowerRequired; } }
    public int MyTileId { get { return (int)myTile; } }
    public int MyBrushId { get { return (int)myBrush; } }
    public bool Diggable { get { return diggable; } }

    void OnEnable()
    {
        // Entries are fixed at quantity 1 and pass no always flag, unlike the table in
        // ResourceAsset.
        if (lootTable == null && drops != null)
        {
            // Init loot table
            lootTable = new RDSTable();
            for (int i = 0; i < drops.Length; i++)
            {
                lootTable.AddEntry(new RDSItem(i, drops[i].item, 1, 1), drops[i].chance, drops[i].unique);
            }
        }
    }

    public int DigTo(bool hoe)
    {
        float chance = Random.Range(0f, 1f);
        // With no dig targets even a hoe returns -1; the roll above happens either way.
        if (digToBrush == null || digToBrush.Length == 0)
        {
            return -1;
        }

        if (hoe)
        {
            return (int)BrushType.TilledWet;
        }

        for (int i = 0; i < digToBrush.Length; i++)
        {
            // Chances act as rising thresholds checked in order: with 0.3 then 1.0, a roll of 0.5
            // picks the second; a roll that no entry exceeds returns -1.
            if (chance < digToBrush[i].Chance)
            {
                return (int)digToBrush[i].type;
            }
        }
        return -1;
    }

    public void DropItems(Vector2 pos)
    {
        // A zero or negative maxDrop skips the roll entirely.
        if (maxDrop <= 0)
        {
            return;
        }
        int dropCount = Random.Range(minDrop, maxDrop + 1);
        if (dropCount > 0 && drops != null)
        {
            lootTable.rdsCount = dropCount;
            result = lootTable.rdsResultList;
            for (int i = 0; i < dropCount; i++)
            {
                if (i >= result.Count)
                {
                    break;
                }
                if (((RDSItem)result[i]).ObjectAsset != null)
                {
                    GameController.instance.map.LootSpawn(pos, ((RDSItem)result[i]).ObjectAsset, true, -1, 1);
                }
            }
        }
    }
}

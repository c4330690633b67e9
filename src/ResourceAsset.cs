/*
 * Data for a resource placed on the map: the tile types it can appear in, a minimum power value
 * and its drops. OnEnable builds an RDS loot table from the drops array once, and DropItems rolls
 * that table and spawns the results through the map.
 */
using UnityEngine;
using System.Collections.Generic;
using rds;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Resource.", menuName = "Assets/ResourceAsset")]
public class ResourceAsset : ItemAsset
{
    [SerializeField] ObscuredInt minPowerRequired = -1;

    public int radius;
    public int growDays;
    public TypeTile[] appearInTile;
    public MapFloorObjectTile tileId;

    [Header("Drops")]
    public ObscuredInt minDrop;
    public ObscuredInt maxDrop;
    public ItemDrop[] drops;
    public RDSTable lootTable;
    List<IRDSObject> result;

    public int MinPowerRequired { get { return minPowerRequired; } }
    public int TileId { get { return (int)tileId; } }
    public int MinDrop { get { return minDrop; } }
    public int MaxDrop { get { return maxDrop; } }

    void OnEnable()
    {
        // Built only when no table exists yet; each entry keeps its drop index, item, quantity
        // range, chance and the unique and always flags.
        if (lootTable == null)
        {
            // Init loot table
            lootTable = new RDSTable();
            for (int i = 0; i < drops.Length; i++)
            {
                lootTable.AddEntry(new RDSItem(i, drops[i].item, drops[i].MinQty, drops[i].MaxQty), drops[i].chance, drops[i].unique, drops[i].always);
            }
        }
    }

    public bool CanAppearInType(int tileType)
    {
        for (int i = 0; i < appearInTile.Length; i++)
        {
            if ((int)appearInTile[i] == tileType)
            {
                return true;
            }
        }
        return false;
    }

    public bool DropItems(Vector2 pos, int extraLoot = 0, bool debug = false)
    {
        bool dropped = false;
        // Int Random.Range excludes its upper bound, hence the +1: minDrop 1, maxDrop 3 and
        // extraLoot 1 give 2 to 4 rolls.
        int dropCount = Random.Range(minDrop, maxDrop + 1);
        dropCount += extraLoot;
        if (dropCount > 0 && drops != null)
        {
            lootTable.rdsCount = dropCount;
            result = lootTable.rdsResultList;
            for (int i = 0; i < dropCount; i++)
            {
                // The table can return fewer results than were asked for, so the loop stops at the
                // end of the list.
                if (i >= result.Count)
                {
                    break;
                }
                if (((RDSItem)result[i]).ObjectAsset != null)
                {
                    // In debug mode the title is only logged, yet the drop still counts toward the
                    // return value.
                    if (debug)
                    {
                        Debug.Log(((RDSItem)result[i]).ObjectAsset.Title);
                    }
                    else
                    {
                        // Quantity is rolled inclusively between the entry's min and max.
                        GameController.instance.map.LootSpawn(pos, ((RDSItem)result[i]).ObjectAsset, true, -1, Random.Range(((RDSItem)result[i]).MinQuantity, ((RDSItem)result[i]).MaxQuantity + 1));
                    }
                    dropped = true;
                }
            }
        }

        return dropped;
    }
}

/*
 * Chest-like item asset. OnEnable turns its drops into a weighted loot table, passing each drop's
 * quantity range, its chance, and its unique and always flags. RollItem returns one rolled item
 * with its minimum quantity as a RolledItem. DropItems spawns one rolled item on the map with a
 * random quantity from that item's range. Treasures lists every possible drop item in drops order.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using rds;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LockedTreasureAsset.",menuName ="Assets/LockedTreasureAsset")]
public class LockedTreasureAsset : ItemAsset
{
    [Header("Drops")]
    public ItemDrop[] drops;
    public RDSTable lootTable;

    private List<IRDSObject> result;
    private ObjectAsset[] treasures;
    /// <summary>
    /// Never assigned, so it keeps the default struct value: a null item and qty 0.
    /// </summary>
    private RolledItem blankRoll;

    private void OnEnable()
    {
        // The table is built even when drops is empty, so a chest with no drops rolls nothing.
        if(lootTable == null)
        {
            this.lootTable = new RDSTable();
            for (int i = 0; i < drops.Length; i++)
            {
                this.lootTable.AddEntry(new RDSItem(i, drops[i].item, drops[i].MinQty, drops[i].MaxQty), drops[i].chance, drops[i].unique, drops[i].always, true);
            }
            this.treasures = new ObjectAsset[drops.Length];
            for (int i = 0; i < this.treasures.Length; i++)
            {
                this.treasures[i] = drops[i].item;
            }
        }
    }

    public ObjectAsset[] Treasures
    {
        get
        {
            return this.treasures;
        }
    }

    /// <summary>
    /// Relies on the table built in OnEnable. Only one result is requested, so the loop looks at
    /// index 0 at most, and qty is always MinQuantity rather than a random amount.
    /// </summary>
    public RolledItem RollItem()
    {
        if(drops != null)
        {
            this.lootTable.rdsCount = 1;
            this.result = this.lootTable.rdsResultList;
            for (int i = 0; i < 1; i++)
            {
                if (i >= this.result.Count)
                {
                    break;
                }
                if (((RDSItem)this.result[i]).ObjectAsset != null)
                {
                    return new RolledItem(((RDSItem)this.result[i]).ObjectAsset, ((RDSItem)this.result[i]).MinQuantity);
                }
            }
        }
        return blankRoll;
    }

    public bool DropItems(Vector2 pos)
    {
        bool dropped = false;
        if (this.drops != null)
        {
            this.lootTable.rdsCount = 1;
            this.result = this.lootTable.rdsResultList;
            for (int i = 0; i < 1; i++)
            {
                if (i >= this.result.Count)
                {
                    break;
                }
                if (((RDSItem)this.result[i]).ObjectAsset != null)
                {

                    // Random.Range with int arguments excludes its upper bound, hence MaxQuantity
                    // + 1: min 2 and max 4 yield 2, 3 or 4.
                    GameController.instance.map.LootSpawn(pos, ((RDSItem)result[i]).ObjectAsset, true, -1, UnityEngine.Random.Range(((RDSItem)result[i]).MinQuantity, ((RDSItem)result[i]).MaxQuantity + 1));
                    dropped = true;
                }
            }
        }
        return dropped;
    }
}

/// <summary>
/// Item and quantity pair returned by RollItem.
/// </summary>
public struct RolledItem
{
    public ObjectAsset item;
    public int qty;

    public RolledItem(ObjectAsset item, int qty)
    {
        this.item = item;
        this.qty = qty;
    }
}

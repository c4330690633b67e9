/*
 * Holds a dungeon's id, level range, music and four weighted pools set in the inspector: monsters,
 * mini-bosses, bosses and treasures. Each Roll method builds its RDSTable from the matching array
 * on its first call, adding every entry with its array index as id and its Rarity as weight. It
 * then sets rdsCount, reads rdsResultList and copies the non-null assets out. All four methods
 * clear and return the same rolledList instance, so a list returned earlier is emptied by the next
 * roll of any kind.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using rds;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DungeonAsset.", menuName = "Assets/DungeonAsset")]
public class DungeonAsset : ScriptableObject
{
    [Header("Need to create dungeon, added to Dungeons Object, need to assign ID, need portal assign")]
    [SerializeField]
    private ObscuredInt id;
    [SerializeField]
    private ObscuredInt maxLevel;
    [SerializeField]
    private ObscuredInt minLevel;
    public Music music;

    [SerializeField]
    private DungeonMonsters[] monsters;
    [SerializeField]
    private DungeonMiniBosses[] miniBosses;
    [SerializeField]
    private DungeonBosses[] bosses;
    [SerializeField]
    private DungeonTreasures[] treasures;

    /// <summary>
    /// Each table is built by its Roll method on first use and kept afterwards, so array edits made
    /// after that first roll do not reach a table that already exists.
    /// </summary>
    private RDSTable unitsTable;
    private RDSTable miniBossesTable;
    private RDSTable bossesTable;
    private RDSTable treasureTable;

    /// <summary>
    /// Result list last read from a table, shared by all four Roll methods.
    /// </summary>
    private List<IRDSObject> result;
    /// <summary>
    /// Single output buffer reused by every Roll method; a caller that needs results to outlive the
    /// next roll must copy them.
    /// </summary>
    private List<ObjectAsset> rolledList;

    public int Id
    {
        get
        {
            return id;
        }
    }

    public int MinLevel
    {
        get
        {
            return minLevel;
        }
    }

    public int MaxLevel
    {
        get
        {
            return maxLevel;
        }
    }

    /// <summary>
    /// Rolls count monsters and returns their unit assets, possibly fewer than count. The loop
    /// stops at the end of rdsResultList and skips entries whose UnitAsset is null: count 3 with
    /// two results, one of them null, returns a list of one.
    /// </summary>
    public List<ObjectAsset> RollUnit(int count)
    {
        if (this.unitsTable == null)
        {
            this.unitsTable = new RDSTable();
            for (int i = 0; i < this.monsters.Length; i++)
            {
                this.unitsTable.AddEntry(new RDSItem(i, this.monsters[i].unit), this.monsters[i].Rarity);
            }
        }
        if (this.rolledList == null)
        {
            this.rolledList = new List<ObjectAsset>();
        }
        this.rolledList.Clear();
        // The table is reused across calls, so the count has to be assigned on every call before
        // the results are read.
        this.unitsTable.rdsCount = count;
        this.result = this.unitsTable.rdsResultList;
        for (int i = 0; i < count; i++)
        {
            // The table may hand back fewer entries than requested.
            if (i >= this.result.Count)
            {
                break;
            }
            if (((RDSItem)this.result[i]).UnitAsset != null)
            {
                this.rolledList.Add(((RDSItem)this.result[i]).UnitAsset);
            }
        }
        return this.rolledList;
    }

    /// <summary>
    /// Same flow as RollUnit, using the miniBosses pool and its own table, but the same shared
    /// rolledList.
    /// </summary>
    public List<ObjectAsset> RollMiniBosses(int count)
    {
        if (this.miniBossesTable == null)
        {
            this.miniBossesTable = new RDSTable();
            for (int i = 0; i < this.miniBosses.Length; i++)
            {
                this.miniBossesTable.AddEntry(new RDSItem(i, this.miniBosses[i].unit), this.miniBosses[i].Rarity);
            }
        }
        if (this.rolledList == null)
        {
            this.rolledList = new List<ObjectAsset>();
        }
        this.rolledList.Clear();
        this.miniBossesTable.rdsCount = count;
        this.result = this.miniBossesTable.rdsResultList;
        for (int i = 0; i < count; i++)
        {
            if (i >= this.result.Count)
            {
                break;
            }
            if (((RDSItem)this.result[i]).UnitAsset != null)
            {
                this.rolledList.Add(((RDSItem)this.result[i]).UnitAsset);
            }
        }
        return this.rolledList;
    }

    /// <summary>
    /// Same flow as RollUnit, using the bosses pool.
    /// </summary>
    public List<ObjectAsset> RollBosses(int count)
    {
        if (this.bossesTable == null)
        {
            this.bossesTable = new RDSTable();
            for (int i = 0; i < this.bosses.Length; i++)
            {
                this.bossesTable.AddEntry(new RDSItem(i, this.bosses[i].unit), this.bosses[i].Rarity);
            }
        }
        if (this.rolledList == null)
        {
            this.rolledList = new List<ObjectAsset>();
        }
        this.rolledList.Clear();
        this.bossesTable.rdsCount = count;
        this.result = this.bossesTable.rdsResultList;
        for (int i = 0; i < count; i++)
        {
            if (i >= this.result.Count)
            {
                break;
            }
            if (((RDSItem)this.result[i]).UnitAsset != null)
            {
                this.rolledList.Add(((RDSItem)this.result[i]).UnitAsset);
            }
        }
        return this.rolledList;
    }


    /// <summary>
    /// Treasure entries always have a quantity of exactly 1, and the item is read from ObjectAsset
    /// rather than UnitAsset.
    /// </summary>
    public List<ObjectAsset> RollTreasure(int count)
    {
        if (this.treasureTable == null)
        {
            this.treasureTable = new RDSTable();
            for (int i = 0; i < this.treasures.Length; i++)
            {
                // Built from each DungeonTreasures' treasure field, an ItemAsset.
                this.treasureTable.AddEntry(new RDSItem(i, this.treasures[i].treasure,1,1), this.treasures[i].Rarity);
            }
        }
        if (this.rolledList == null)
        {
            this.rolledList = new List<ObjectAsset>();
        }
        this.rolledList.Clear();
        this.treasureTable.rdsCount = count;
        this.result = this.treasureTable.rdsResultList;
        for (int i = 0; i < count; i++)
        {
            if (i >= this.result.Count)
            {
                break;
            }
            if (((RDSItem)this.result[i]).ObjectAsset != null)
            {
                this.rolledList.Add(((RDSItem)this.result[i]).ObjectAsset);
            }
        }
        return this.rolledList;
    }
}

/// <summary>
/// Inspector entry pairing a treasure item with its weight; Rarity turns the obscured value into a
/// plain int.
/// </summary>
[System.Serializable]
public struct DungeonTreasures
{
    public ItemAsset treasure;
    public ObscuredInt rarity;
    public int Rarity
    {
        get
        {
            return rarity;
        }
    }
}

/// <summary>
/// Inspector entry for the monster pool; unit is what RollUnit returns.
/// </summary>
[System.Serializable]
public struct DungeonMonsters
{
    public UnitAsset unit;
    public ObscuredInt rarity;
    public int Rarity
    {
        get
        {
            return rarity;
        }
    }
}
/// <summary>
/// Inspector entry for the mini-boss pool, read by RollMiniBosses.
/// </summary>
[System.Serializable]
public struct DungeonMiniBosses
{
    public UnitAsset unit;
    public ObscuredInt rarity;
    public int Rarity
    {
        get
        {
            return rarity;
        }
    }
}
/// <summary>
/// Inspector entry for the boss pool, read by RollBosses.
/// </summary>
[System.Serializable]
public struct DungeonBosses
{
    public UnitAsset unit;
    public ObscuredInt rarity;
    public int Rarity
    {
        get
        {
            return rarity;
        }
    }
}

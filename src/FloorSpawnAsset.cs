/*
 * Describes what can spawn on a floor: weighted units and NPCs with separate day and night
 * chances, plus per-tile resource pools. OnEnable builds the day and night RDSTables once, putting
 * both spawns and npcSpawns into each, and initializes every TileSpawn's table. RollUnit draws one
 * entry from the day or night table. The two RollResource methods find the first TileSpawn whose
 * brush or tile type matches and draw one resource from it. Every roll depends on OnEnable having
 * built the tables.
 */
using rds;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FloorSpawnAsset.",menuName = "Assets/FloorSpawnAsset")]
public class FloorSpawnAsset : ScriptableObject
{
    public int limit;
    public UnitSpawn[] spawns;
    public UnitSpawn[] npcSpawns;
    public TileSpawn[] tileSpawn;
    private RDSTable daySpawnTable;
    private RDSTable nightSpawnTable;

    private RDSTable resourceSpawnTable;

    private List<IRDSObject> result;

    /// <summary>
    /// One tile type and brush type with its own weighted resource pool; Init must run before
    /// RollResource.
    /// </summary>
    [System.Serializable]
    public class TileSpawn
    {
        public TypeTile tileType;
        public BrushType brushType;
        public ResourceSpawn[] spawn;
        private RDSTable resourceSpawnTable;
        private List<IRDSObject> result;

        /// <summary>
        /// Creates a new table on each call, adding each ResourceSpawn with quantity 1 and its
        /// chance as weight.
        /// </summary>
        public void Init()
        {
            resourceSpawnTable = new RDSTable();
            for (int i = 0; i < spawn.Length; i++)
            {
                this.resourceSpawnTable.AddEntry(new RDSItem(i, spawn[i].asset,1,1), spawn[i].chance,false, false, true);
            }
        }

        public int TileType
        {
            get
            {
                return (int)tileType;
            }
        }

        public int BrushType
        {
            get
            {
                return (int)brushType;
            }
        }

        /// <summary>
        /// Requests one result and returns the ObjectAsset of the first entry.
        /// </summary>
        public ObjectAsset RollResource()
        {
            this.resourceSpawnTable.rdsCount = 1;
            this.result = this.resourceSpawnTable.rdsResultList;
            return ((RDSItem)this.result[0]).ObjectAsset;
        }
    }

    [System.Serializable]
    public struct ResourceSpawn
    {
        public ObjectAsset asset;
        public float chance;
    }

    /// <summary>
    /// unique goes to both tables; chance weights the day table and nightChance the night table.
    /// </summary>
    [System.Serializable]
    public struct UnitSpawn
    {
        public ObjectAsset asset;
        public float chance;
        public float nightChance;
        public bool unique;
    }

    /// <summary>
    /// Unity calls this when the asset is loaded or enabled. The null check on daySpawnTable keeps
    /// the tables from being rebuilt while they already exist, and null or empty arrays are
    /// skipped.
    /// </summary>
    private void OnEnable()
    {
        if (daySpawnTable == null)
        {
            this.daySpawnTable = new RDSTable();
            this.nightSpawnTable = new RDSTable();
            this.resourceSpawnTable = new RDSTable();
            if (spawns != null && spawns.Length > 0)
            {
                for (int i = 0; i < spawns.Length; i++)
                {
                    this.daySpawnTable.AddEntry(new RDSItem(i, spawns[i].asset,1,1), spawns[i].chance,spawns[i].unique, false, true);
                    // The same asset also enters the night table, weighted by nightChance instead
                    // of chance.
                    this.nightSpawnTable.AddEntry(new RDSItem(i, spawns[i].asset,1,1), spawns[i].nightChance,spawns[i].unique, false, true);
                }
            }
            if (npcSpawns != null && npcSpawns.Length > 0)
            {
                for (int i = 0; i < npcSpawns.Length; i++)
                {
                    // NPCs go into the same day and night tables as units, so a single roll
                    // chooses among both kinds.
                    this.daySpawnTable.AddEntry(new RDSItem(i, npcSpawns[i].asset,1,1), npcSpawns[i].chance,npcSpawns[i].unique, false, true);
                    this.nightSpawnTable.AddEntry(new RDSItem(i, npcSpawns[i].asset,1,1), npcSpawns[i].nightChance, npcSpawns[i].unique, false, true);
                }
            }

            if (tileSpawn != null && tileSpawn.Length > 0)
            {
                for (int i = 0; i < tileSpawn.Length; i++)
                {
                    tileSpawn[i].Init();
                }
            }
        }
    }

    /// <summary>
    /// day selects which table is rolled; one entry is requested and its ObjectAsset returned.
    /// </summary>
    public ObjectAsset RollUnit(bool day)
    {
        if (day)
        {
            this.daySpawnTable.rdsCount = 1;
            this.result = this.daySpawnTable.rdsResultList;
            return ((RDSItem)this.result[0]).ObjectAsset;
        }
        else
        {
            this.nightSpawnTable.rdsCount = 1;
            this.result = this.nightSpawnTable.rdsResultList;
            return ((RDSItem)this.result[0]).ObjectAsset;
        }
    }


    /// <summary>
    /// brush is compared with each TileSpawn's BrushType cast to int. The first match rolls, so
    /// later entries with the same brush are never reached; with no match the result is null.
    /// </summary>
    public ObjectAsset RollResourceForBrush(int brush)
    {
        for (int i = 0; i < tileSpawn.Length; i++)
        {
            if (tileSpawn[i].BrushType == brush)
            {
                return tileSpawn[i].RollResource();
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as RollResourceForBrush, keyed on the tile type cast to int.
    /// </summary>
    public ObjectAsset RollResourceForTypeTile(int typeTile)
    {
        for (int i = 0; i < tileSpawn.Length; i++)
        {
            if (tileSpawn[i].TileType == typeTile)
            {
                return tileSpawn[i].RollResource();
            }
        }
        return null;
    }

}

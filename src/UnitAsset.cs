/*
 * Unit data. Most tuning values are ObscuredTypes kept private and read through plain getters.
 * OnEnable builds an RDSTable from the drops array when no table is assigned, and DropItems rolls
 * that table and spawns each picked item as loot through the map at a position.
 */
using UnityEngine;
using System.Collections.Generic;
using rds;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A monster, animal or NPC: movement and AI ranges, melee stats, status effect, items it takes
/// and gives, spawn rules and its loot, rolled like ResourceAsset's.
/// </summary>
[CreateAssetMenu(fileName = "Unit.", menuName = "Assets/UnitAsset")]
public class UnitAsset : ObjectAsset
{
    [Header("Movement")]
    [SerializeField] ObscuredFloat moveSpeed = 1f;
    [SerializeField] ObscuredBool canFly;
    [SerializeField] ObscuredBool canWander = true;
    public float sightRange = 5f;
    [SerializeField] ObscuredFloat attackRange = 1f;
    [SerializeField] ObscuredFloat specialAttackRange;
    [Header("Seconds between attacks")]
    [SerializeField] ObscuredFloat attackSpeed = 1f;
    [Header("Seconds until despawn when idle, 0 never")]
    [SerializeField] ObscuredFloat despawnTimer;
    public LayerMask attackLayers;
    public LayerMask collisionLayers;
    public RuntimeAnimatorController animController;

    [Header("Combat")]
    public int minDamage = 1;
    public int maxDamage = 1;
    public Sfx attackSound;
    public StatusEffect statusEffect;
    [SerializeField] ObscuredFloat statusChance;
    [SerializeField] ObscuredInt statusDuration;
    [SerializeField] ObscuredInt statusValue;

    [Header("Give one of these to get poopItem, then wait giveTimer")]
    public ObjectAsset[] giveItems = new ObjectAsset[0];
    public ObjectAsset poopItem;
    [SerializeField] ObscuredFloat giveTimer = 30f;

    [Header("Spawning")]
    [SerializeField] ObscuredBool unique;
    [SerializeField] ObscuredInt spawnSpace = 1;

    [Header("Drops")]
    public ObscuredInt minDrop;
    public ObscuredInt maxDrop;
    public ItemDrop[] drops;
    public RDSTable lootTable;
    /// <summary>
    /// This holds the result list of the last roll and is overwritten on each DropItems call.
    /// </summary>
    List<IRDSObject> result;

    public float MoveSpeed { get { return moveSpeed; } }
    public bool CanFly { get { return canFly; } }
    public bool CanWander { get { return canWander; } }
    public float AttackRange { get { return attackRange; } }
    public float SpecialAttackRange { get { return specialAttackRange; } }
    public float AttackSpeed { get { return attackSpeed; } }
    public float DespawnTimer { get { return despawnTimer; } }
    public float StatusChance { get { return statusChance; } }
    public int StatusDuration { get { return statusDuration; } }
    public int StatusValue { get { return statusValue; } }
    public float GiveTimer { get { return giveTimer; } }
    public bool Unique { get { return unique; } }
    public int SpawnSpace { get { return spawnSpace; } }

    void OnEnable()
    {
        // A table that is already assigned takes priority; one is built only when drops exist.
        // Each entry gets its array index as id, its quantity range and its chance, unique and
        // always flags.
        if (lootTable == null && drops != null)
        {
            lootTable = new RDSTable();
            for (int i = 0; i < drops.Length; i++)
            {
                lootTable.AddEntry(new RDSItem(i, drops[i].item, drops[i].MinQty, drops[i].MaxQty), drops[i].chance, drops[i].unique, drops[i].always);
            }
        }
    }

    /// <summary>
    /// Rolls minDrop..maxDrop picks and spawns each item as loot (debug only logs the titles).
    /// Returns true when something dropped.
    /// </summary>
    public bool DropItems(Vector2 pos, bool debug = false)
    {
        if (lootTable == null)
        {
            // The build is retried here in case no table existed when the asset was enabled.
            OnEnable();
        }
        // Integer Random.Range excludes its upper bound, so the +1 makes maxDrop inclusive: 1 and
        // 3 give 1, 2 or 3 picks. A count of 0 or less drops nothing.
        int count = Random.Range(minDrop, maxDrop + 1);
        if (count <= 0 || lootTable == null)
        {
            return false;
        }
        bool dropped = false;
        lootTable.rdsCount = count;
        result = lootTable.rdsResultList;
        // The loop stops at whichever is shorter, the pick count or the returned list.
        for (int i = 0; i < count && i < result.Count; i++)
        {
            RDSItem item = (RDSItem)result[i];
            if (item.ObjectAsset == null)
            {
                // Entries with no asset are skipped and do not count as a drop.
                continue;
            }
            if (debug)
            {
                Debug.Log(item.ObjectAsset.Title);
            }
            else
            {
                // The quantity is rolled over MinQuantity..MaxQuantity inclusive, with the same +1
                // reason.
                GameController.instance.map.LootSpawn(pos, item.ObjectAsset, true, -1, Random.Range(item.MinQuantity, item.MaxQuantity + 1));
            }
            dropped = true;
        }
        return dropped;
    }
}

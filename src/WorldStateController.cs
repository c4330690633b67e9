using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// This part of the game has no visual element to it. 
/// It makes the world come alive over time with the spawning of units and objects.
/// It handles the objects and their behaviour after being spawned.
/// </summary>
public class WorldStateController : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Per-floor running total of the SpawnSpace of live units, indexed by floor. It rises in
    /// AddSpawnedUnit and falls in UnitDead, and the world loop stops spawning on a floor once it
    /// reaches that floor's limit.
    /// </summary>
    private float[] currentSpawnLimit;

    public WorldSpawnAsset spawnAssetList;

    /// <summary>
    /// The default list of items that the game has.
    /// This is used to reference the assets and properties of items as needed
    /// It is also used when spawning items to the world.
    /// </summary>
    public ItemAssetList itemAssetList;

    public ResourceAssetList resourceAssetList;

    /// <summary>
    /// The default list of units that the game can spawn and keep track off at any time
    /// </summary>
    public UnitAssetList unitAssetList;

    public AmmoAssetList ammoAssetList;

    /// <summary>
    /// The reference to the bed asset that is used in the itemAssetList
    /// </summary>
    [SerializeField]
    private ItemAsset bed;

    /// <summary>
    /// A event for when an object has been removed and it needs to be communicated to those intrested
    /// </summary>
    public event OnObjectRemoved onObjectRemoved;
    public delegate void OnObjectRemoved(Vector2 pos, int floor, int assetId);

    /// <summary>
    /// A event for when an unit asset has been destroyed by the player
    /// </summary>
    public event OnUnitDestroyedByPlayer onUnitDestroyedByPlayer;
    public delegate void OnUnitDestroyedByPlayer(int assetId, Vector2 pos, int floor);

    /// <summary>
    /// The reference to the map controller that handles the floors of the map
    /// </summary>
    private MapController map;

    /// <summary>
    /// The reference to all the units that are currently active on the map
    /// </summary>
    private List<Objects> units = new List<Objects>();

    /// <summary>
    /// The reference to all the objects that are currently active on the map
    /// </summary>
    private List<Objects> objects = new List<Objects>();

    private GameController gc;

    private string tag = "worldLoop";

    /// <summary>
    /// Refrence to the resurrection stone aka the stuff that is holding the player's spawning location together
    /// </summary>
    private ResurrectionStone resStone;

    private List<WorldObjectSaveData> saveData = new List<WorldObjectSaveData>();

    private List<FastPool> pools = new List<FastPool>();

    /// <summary>
    /// This flag tells us if this game session is owned by the game or someone else online
    /// </summary>
    private ObscuredBool myWorld = false;

    #endregion

    void Start()
    {
        gc = GameController.instance;

        map = gc.map;
        map.onUnitSpawned += AddSpawnedUnit;
        map.onObjectSpawned += AddSpawnedObject;
        map.onObjectPlaced += AddPlacedObject;

        // Sized from the map's floor count, so Start must run before any unit is spawned or the
        // array index in AddSpawnedUnit fails.
        currentSpawnLimit = new float[map.Floors];
    }

    /// <summary>
    /// The path the world objects data is saved to
    /// </summary>
    string SavePath { get { return gc.SlotSavePath + Tag; } }
    public string Tag { get { return "&tag=worldStateController"; } }

    /// <summary>
    /// Use this to save the world objects data to a file
    /// </summary>
    public void Save()
    {
		// Only the session owner writes world objects, so a guest never overwrites the host's
		// layout with its own copy.
		if (!MyWorld)
			return;

        // The list is rebuilt from scratch each save, so objects removed since the last save are
        // not written again.
        saveData.Clear();

        WorldObjectSaveData tSaveData = null;
        for (int i = 0; i < objects.Count; i++)
        {
            // Objects are written only when ShouldSave is set, and a null result from Save() is
            // skipped rather than stored.
            if (objects[i].ShouldSave)
            {
                tSaveData = objects[i].Save();
                if (tSaveData != null) saveData.Add(tSaveData);
            }
        }

        for (int i = 0; i < units.Count; i++)
        {
            // Pets are left out of the world save. Every other unit is written alongside the
            // objects.
            if (units[i].gameObject.layer != Definitions.kPetLayer)
            {
                tSaveData = units[i].Save();
                if (tSaveData != null) saveData.Add(tSaveData);
            }
        }

        // The same list is written twice: once under the raw slot path and once under the regular
        // slot path.
        ES2.Save(saveData, GameController.instance.SlotSavePathRaw + Tag);
        ES2.Save(saveData, SavePath);
    }

    /// <summary>
    /// Use this to load any saved data for the objects into the world
    /// </summary>
    public List<WorldObjectSaveData> Load()
    {
        // Returns null, not an empty list, when no save exists, so callers must check for null.
        if(ES2.Exists(SavePath))
        {
            saveData = ES2.LoadList<WorldObjectSaveData>(SavePath);
            return saveData;
        }
        return null;
    }

    public bool MyWorld
    {
        set
        {
            myWorld = value;
        }
        get
        {
            return myWorld;
        }
    }

    /// <summary>
    /// Only pools flagged for destruction are tracked, and each is tracked once, so ResetPools
    /// never destroys the same pool twice. The pool is returned either way so the call can be
    /// chained.
    /// </summary>
    public FastPool AddPool(FastPool pool, bool destroyPool)
    {
        if (destroyPool && !pools.Contains(pool))
            pools.Add(pool);

        return pool;
    }

    public void ResetPools()
    {
        for (int i = 0; i < pools.Count; i++)
        {
            FastPoolManager.DestroyPool(pools[i]);
        }

        pools.Clear();
    }

    /// <summary>
    /// Use this to reset world all units and maybe objects 
    /// We only reset objects when we load a new character
    /// </summary>
    /// <param name="resetObjects">The flag for reseting the objects in the world or not</param>
    public void Reset(bool resetObjects = false)
    {
        ClearUnits();

        if (resetObjects)
        {
            ClearObjects();
        }
    }

    /// <summary>
    /// Use to destroy all the units that are still alive
    /// </summary>
    private void ClearUnits()
    {
        // Dead() raises onDead, which removes the unit from units through UnitDead. A copy is
        // iterated so the list is not changed while it is being walked.
        List<Objects> _units = new List<Objects>(units);

        for (int i = 0; i < _units.Count; i++)
        {
            _units[i].Dead(false);
        }
        units.Clear();
    }

    /// <summary>
    /// Use to destroy all the objects that are still alive
    /// </summary>
    public void ClearObjects()
    {
        // Iterates a copy for the same reason: Dead() removes the object from objects through
        // ItemRemoved.
        List<Objects> _objects = new List<Objects>(objects);

        for (int i = 0; i < _objects.Count; i++)
        {
            _objects[i].Dead(false);
        }
        objects.Clear();
    }

    /// <summary>
    /// Use this to start the process of spawning units and objects into the world 
    /// </summary>
    public void Init()
    {
        // Killing by tag first ensures that calling Init again never leaves two world loops
        // running.
        Timing.KillCoroutines(tag);
        Timing.RunCoroutine(_WorldLoop(), tag);
    }

    /// <summary>
    /// This is the game loop that starts up at world init
    /// </summary>
    IEnumerator<float> _WorldLoop()
    {
        while (true)
        {
            yield return Timing.WaitForSeconds(1);
            
            // The loop ticks once a second. It spawns only while play is active and this client is
            // the multiplayer master, so only one client spawns units.
            if (!gc.IsPlaying(true) || !gc.multiplayer.IsMaster)
                continue;

            // Floors beyond the spawn table have no spawn definition and are skipped.
            if (map.CurrentFloor >= spawnAssetList.spawns.Length)
                continue;

            //spawn more units
            if (currentSpawnLimit[map.CurrentFloor] >= spawnAssetList.spawns[map.CurrentFloor].limit)
                continue;

            // At most one unit is attempted per tick, and the attempt can still fail if no
            // walkable tile is found.
            SpawnUnit();
        }
    }

    /// <summary>
    /// This is what is used to spawn new enemies into the world
    /// </summary>
    private void SpawnUnit()
    {
        Vector2 pos = FindEmptySpawnNearPlayer();
        // Vector2.zero signals that no spawn tile was found. A real tile at the origin is
        // therefore never used for spawning.
        if (pos == Vector2.zero)
            return;

        // that means there are no spawns defined for this floor.
        if (map.CurrentFloor >= spawnAssetList.spawns.Length)
            return;

        // The roll depends on the time of day and may return null, in which case nothing spawns
        // this tick.
        ObjectAsset _unit = spawnAssetList.spawns[map.CurrentFloor].RollUnit(gc.time.dayTime);
        if (_unit != null)
        {
            // if unit is unique, you need to make sure there is not another one active
            if (_unit.Asset<UnitAsset>().Unique)
            {
                bool validUniqueSpawn = true;
                //check if there is one spawned
                for (int i = 0; i < units.Count; i++)
                {
                    // A unique unit is skipped while any live unit shares its asset.
                    if (units[i].asset == _unit)
                    {
                        validUniqueSpawn = false;
                        break;
                    }
                }
                if (validUniqueSpawn == false)
                    return;
            }

            // Coordinates are truncated to ints for the map's tile grid.
            map.SpawnUnit((int)pos.x, (int)pos.y, _unit, -1);
        }
    }

    /// <summary>
    /// This is the method we use to find a position around the player to spawn enemies at
    /// </summary>
    Vector2 FindEmptySpawnNearPlayer()
    {
        if (gc.player == null) return Vector2.zero;

        Vector2 pos = gc.player.MyPosition;
        // Half the time the spawn lands in the near ring and half the time in the far ring.
        // Random.Range with ints excludes the max, so the near ring gives offsets 8..11 or -12..-9
        // on each axis, and the far ring gives 14..17 or -18..-15. For example, a player at (20,
        // 5) might get a spawn at (29, -7).
        switch (UnityEngine.Random.Range(0, 4))
        {
            case 0: case 1:
                pos.x += UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(-12, -8) : UnityEngine.Random.Range(8, 12);
                pos.y += UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(-12, -8) : UnityEngine.Random.Range(8, 12);
                break;
            case 2: case 3:
                pos.x += UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(-18, -14) : UnityEngine.Random.Range(14, 18);
                pos.y += UnityEngine.Random.Range(0, 2) == 1 ? UnityEngine.Random.Range(-18, -14) : UnityEngine.Random.Range(14, 18);
                break;
        }

        // A single attempt is made. A non-walkable pick returns zero, and the next tick tries
        // again.
        if (map.WalkableTile(pos))
            return pos;

        return Vector2.zero;
    }

    /// <summary>
    /// This is the method we use to keep track of all the spawned objects in the world
    /// </summary>
    void AddSpawnedObject(Vector2 position, Objects obj)
    {
        objects.Add(obj);
        obj.onDead += ItemRemoved;
        obj.onPickup += ItemPickedUp;
    }

    /// <summary>
    /// This is the method we use to keep track of all the objects that the player placed
    /// </summary>
    /// <param name="position">The position of the object</param>
    /// <param name="obj">Object that got placed</param>
    /// <param name="load">Flag that tells us if the object was loaded rather than placed</param>
    void AddPlacedObject(Vector2 position, Objects obj, bool load)
    {
        objects.Add(obj);
        obj.onDead += ItemRemoved;
        obj.onPickup += ItemPickedUp;

        // The last placed stone becomes the spawn point. The stone cap is expected to be enforced
        // where items are placed.
        if (obj is ResurrectionStone)
            resStone = obj as ResurrectionStone;
    }

    /// <summary>
    /// We use this to clear the map tile of an object and remove it from the object list
    /// </summary>
    /// <param name="obj">The obj that died</param>
    /// <param name="doCall">Flag that tells us if we should complete the event info for network players</param>
    void RemoveSpawnedObject(Objects obj, bool doCall = true)
    {
        // Only placed objects occupy a map tile that needs clearing; loot on the ground (not saved) does not.
        if (obj.asset.Placeable && obj.ShouldSave)
            map.ClearMapObjectTile(obj.MyPosition, obj.CurrentFloor, obj.asset.id);

        // doCall is false for pickups and for removals that come from the network, so those
        // removals are not announced again.
        if (doCall && onObjectRemoved != null)
            onObjectRemoved(obj.MyPosition, obj.CurrentFloor, obj.asset.id);

        // now remove from the object list
        if (objects.Contains(obj))
            objects.Remove(obj);

        if (obj is ResurrectionStone)
            resStone = null;
    }

    /// <summary>
    /// We use this to keep track of the currently spawned units and update the spawn limits when a unit dies
    /// </summary>
    void AddSpawnedUnit(Vector2 position, Objects obj)
    {
        units.Add(obj);
        obj.onDead += UnitDead;
        obj.onDead += gc.stats.UnitKilled;
        // Increases the floor's load by the unit's SpawnSpace. This assumes every spawned unit's
        // asset is a UnitAsset.
        currentSpawnLimit[obj.CurrentFloor] += (obj.asset as UnitAsset).SpawnSpace;
    }

    /// <summary>
    /// This gets called when a unit dies.  We remove it from our unit list and updates the spawn limits and tell the network if the player killed this
    /// </summary>
    void UnitDead(Vector2 pos, Objects unit, bool playerKilled)
    {
        // Unsubscribes before anything else so a repeated death event cannot subtract the same
        // unit's space twice.
        unit.onDead -= UnitDead;
        unit.onDead -= gc.stats.UnitKilled;

        if (units.Contains(unit))
            units.Remove(unit);

        if (playerKilled && onUnitDestroyedByPlayer != null)
            onUnitDestroyedByPlayer(unit.asset.id, pos, unit.CurrentFloor);

        // Uses the unit's current floor. If the unit changed floor after spawning, the totals of
        // the two floors would shift accordingly.
        currentSpawnLimit[unit.CurrentFloor] -= (unit.asset as UnitAsset).SpawnSpace;
    }

    public Objects FindObjectByPosition(Vector2 pos, int floor = -1)
    {
        for (int i = 0; i < objects.Count; i++)
        {
            // Dead objects still in the list are ignored. A floor of -1 matches any floor.
            if (objects[i].MyPosition == pos && objects[i].Alive)
            {
                if (floor == -1 || floor == objects[i].CurrentFloor)
                    return objects[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first object using the asset, or null if none does.
    /// </summary>
    public Objects FindObject(ItemAsset obj)
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].asset == obj)
            {
                return objects[i];
            }
        }
        return null;
    }

    public Objects FindBed()
    {
        return FindObject(bed);
    }

    /// <summary>
    /// Returns the currently spwaned resurrection stone aka your spawn point
    /// </summary>
    public ResurrectionStone ResStone
    {
        get
        {
            return resStone;
        }
    }

    /// <summary>
    /// This is what happens when an item is picked up
    /// </summary>
    void ItemPickedUp(Vector2 pos, Objects item, int quantity)
    {
        // A return of -1 means the hotbar could not take the item. The inventory is tried next.
        int hotkeyLoot = gc.hotkey.AddToHotKey(item.asset, quantity, item.ItemProperties);

        //if loot is not added to hotkey, try to add it to inventory
        if (hotkeyLoot == -1)
        {
            int lootedAmount = gc.inventory.AddToInventory(item.asset, quantity, item.ItemProperties, false);
            // A value above -1 means the inventory accepted the item. Handlers are detached before
            // Remove so no further removal events fire for it.
            if (lootedAmount > -1)
            {
                gc.hud.ui_Inventory.LootItem(item.asset.sprite, pos, lootedAmount);
                RemoveSpawnedObject(item, false);

                item.onDead -= ItemRemoved;
                item.onPickup -= ItemPickedUp;
                item.Remove();
            }
            else // inventory is full, so pickable again
            {
                // The item stays in the world and is made pickable again, because neither the
                // hotbar nor the inventory had room.
                item.Pickable();
            }
        }
        //hotkey loot is added, so destroy that item
        else
        {
            RemoveSpawnedObject(item, false);
            item.onDead -= ItemRemoved;
            item.onPickup -= ItemPickedUp;
            item.Remove();
        }
    }

    /// <summary>
    /// A local removal is broadcast to other players through onObjectRemoved.
    /// </summary>
    void ItemRemoved(Vector2 pos, Objects item, bool playerKilled)
    {
        RemoveSpawnedObject(item);
        item.onDead -= ItemRemoved;
        item.onPickup -= ItemPickedUp;
    }

    /// <summary>
    /// For removals that arrive from the network. Nothing is broadcast, so the removal is not
    /// echoed back.
    /// </summary>
    public void NetworkItemRemoved(Vector2 pos, Objects item, bool playerKilled)
    {
        RemoveSpawnedObject(item, false);
        item.onDead -= ItemRemoved;
        item.onPickup -= ItemPickedUp;
    }
}

/*
 * A placeable container whose slot array is sized from its StorageAsset and built on setup, on
 * every init and on every load. Save writes the slots to the object's own ES2 path, or deletes
 * that file when every slot is empty. Load empties the slots and then refills them from the file,
 * resolving each saved item id against the world's item asset list. Using the chest opens the
 * storage panel only on the owner's copy, and breaking it spills the contents around it before the
 * base drop runs.
 */
using UnityEngine;

/// <summary>
/// A placed chest with StorageAsset.Slots slots (at most 15, the storage panel's size). Using it
/// (owner's copy) opens the storage panel on its slots; its contents are saved with the world under
/// the object's own save tag and restored by Load; when it is broken the contents spill as loot
/// next to it before the chest itself drops.
/// </summary>
public class StorageBox : PlacableObject
{
    const int MAXSLOTS = 15;

    protected InventorySlot[] slots;

    public InventorySlot[] Slots { get { return slots; } }

    protected override void Setup()
    {
        base.Setup();
        BuildSlots();
    }

    protected void BuildSlots()
    {
        // The size is 1 when the asset is not a StorageAsset. Otherwise it is Slots clamped to
        // 1..15, so 20 gives 15 and 0 gives 1.
        int count = 1;
        if (asset is StorageAsset)
        {
            count = Mathf.Clamp(asset.Asset<StorageAsset>().Slots, 1, MAXSLOTS);
        }
        // An array of the right length is kept, so calling this again does not wipe existing
        // contents; ClearSlots does that.
        if (slots == null || slots.Length != count)
        {
            slots = new InventorySlot[count];
            for (int i = 0; i < count; i++)
            {
                slots[i] = new InventorySlot();
                slots[i].Clear();
            }
        }
    }

    void ClearSlots()
    {
        // BuildSlots runs first so the array exists and has the asset's size before it is emptied.
        BuildSlots();
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].Clear();
        }
    }

    public override void InitLootable(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0)
    {
        base.InitLootable(pos, prop, delay, currentFloor);
        ClearSlots();
    }

    public override void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);
        ClearSlots();
    }

    protected override void Use()
    {
        // Other players' copies of the chest do nothing when used.
        if (mine)
        {
            GameController.instance.storage.ShowStorage(slots, asset.Title);
        }
    }

    bool IsEmpty
    {
        get
        {
            for (int i = 0; i < slots.Length; i++)
            {
                // One occupied slot is enough to make the box count as not empty.
                if (slots[i].item != null) return false;
            }
            return true;
        }
    }

    public override WorldObjectSaveData Save()
    {
        WorldObjectSaveData data = base.Save();
        if (IsEmpty)
        {
            // Deleting the file for an empty box means a later Load finds no file and leaves all
            // slots cleared.
            ES2.Delete(SavePath);
        }
        else
        {
            for (int i = 0; i < slots.Length; i++)
            {
                // Each slot is prepared with Presave before the whole array is written.
                slots[i].Presave();
            }
            ES2.Save(slots, SavePath);
        }
        return data;
    }

    public override void Load(int id)
    {
        base.Load(id);
        // Clearing first means a missing file or an aborted read leaves empty slots rather than
        // stale ones.
        ClearSlots();
        if (!ES2.Exists(SavePath))
        {
            return;
        }
        try
        {
            InventorySlot[] saved = ES2.LoadArray<InventorySlot>(SavePath);
            ItemAssetList items = GameController.instance.world.itemAssetList;
            // Only the shorter of the two lengths is restored. A box saved with 15 slots whose
            // asset now gives 10 loses the last 5 saved slots.
            for (int i = 0; i < saved.Length && i < slots.Length; i++)
            {
                saved[i].Load();
                int itemId = saved[i].properties.Id;
                // An id of 0 or less, or an id not in the item list, leaves that slot empty.
                ObjectAsset item = itemId > 0 ? items.Item(itemId) : null;
                if (item == null)
                {
                    slots[i].Clear();
                    continue;
                }
                ItemProperties props = saved[i].properties;
                // The resolved asset is put on the saved properties before they are loaded into
                // the slot.
                props.item = item;
                slots[i].LoadSlot(item, props);
            }
        }
        catch (System.IO.EndOfStreamException)
        {
            // Only a truncated file is caught; slots restored before the failure keep their
            // contents.
            Debug.Log("storage failed to load");
        }
    }

    protected override void Drop()
    {
        if (mine && slots != null)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].item != null)
                {
                    // Each item lands at a random offset of up to 0.4 on each axis from the box.
                    Vector2 to = MyPosition + new Vector2(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
                    GameController.instance.map.SpawnItemCopy(slots[i], MyPosition, to, true);
                    // The slot is emptied right after spawning, so the item exists only as loot
                    // afterwards.
                    slots[i].Clear();
                }
            }
        }
        base.Drop();
    }
}

/*
 * Shows a caller's slot array in the storage UI and moves items between it and the inventory, the
 * hotkey bar or other storage slots. ShowStorage keeps a reference to the caller's array in
 * currentStorage and copies its contents into the fixed storageSlots that back the UI, and each
 * move updates both. Closing the UI clears currentStorage and runs the callback given to
 * ShowStorage once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StorageController : MonoBehaviour {
    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    const int MAXSTORAGE = 15;
    InventorySlot[] currentStorage;
    HudController hud;

    InventorySlot[] storageSlots;

    System.Action callback;

	// Use this for initialization
	void Start () {
        hud = GameController.instance.hud;
        hud.ui_Storage.onClosed += Hud_ui_Storage_onClosed;
        // Create one array of 15 elements to manage storage
        // This is only used to recieve items to transfer between inventories
        storageSlots = new InventorySlot[MAXSTORAGE];
        for (var i = 0; i < MAXSTORAGE; i++) {
            storageSlots[i] = new InventorySlot();

            var storageSlot = hud.ui_Storage.CreateStorageSlot(storageSlots[i], i);
            storageSlot.onSelectSlot += Slot_onSelectSlot;
        }
    }

    /// <summary>
    /// The UI index is used directly on currentStorage, so this assumes the slot belongs to the
    /// array currently shown.
    /// </summary>
    private void Slot_onSelectSlot(int slot) {
        if (onItemSelected != null) {
            onItemSelected(currentStorage[slot]);
        }
    }

    private void Hud_ui_Storage_onClosed() {
        currentStorage = null;
        // The callback is cleared after running, so a second close without a new ShowStorage does
        // nothing more.
        if (callback != null) {
            callback();
        }
        callback = null;
    }

    public void ShowStorage(InventorySlot[] slots, string title, System.Action callback = null) {
        currentStorage = slots;
        // Only slots.Length entries are refreshed, which must be at most 15; the remaining UI
        // slots keep whatever an earlier call loaded.
        for (var i = 0; i < slots.Length; i++) {
            storageSlots[i].LoadSlot(slots[i].item, slots[i].properties);
        }
        this.callback = callback;
        hud.ToggleStorage(storageSlots, slots.Length, title);
    }
    
    public InventorySlot[] CurrentStorage {
        get { return currentStorage; }
    }

    public InventorySlot[] ManagedStorage {
        get { return storageSlots; }
    }

    /// <summary>
    /// Needs an open storage, since currentStorage is null outside the span from ShowStorage to the
    /// close event. Returns false only when the inventory slot is empty; an empty storage slot
    /// simply receives the item through the swap branch.
    /// </summary>
    public bool ReplaceInventorySlotContent(int inv, int storage) {
        // get the inventory slot
        var invSlot = GameController.instance.inventory.GetInventorySlot(inv);
        // get the storage slot
        var storageSlot = currentStorage[storage];

        var invContent = invSlot.item;
        var storageContent = storageSlot.item;

        if (invContent == null) {
            return false;
        }

        var invProperties = invSlot.properties;
        var storageProperties = storageSlot.properties;

        // Merges only the same stackable item whose combined quantity fits: with stackSize 10, 4
        // plus 5 moves all 9 into storage and empties the inventory slot, while 6 plus 5 falls to
        // the swap.
        if (invContent != null && invContent == storageContent && ((ItemAsset)invContent).stackable &&
                (invProperties.Quantity + storageProperties.Quantity) <= ((ItemAsset)invContent).stackSize) {
            storageSlot.AddQty(invProperties.Quantity);
            invSlot.Clear();
            storageSlots[storage].LoadSlot(storageContent, storageSlot.properties);
        } else {
            // Items and properties were read into locals above, so the second LoadSlot still gets
            // the inventory slot's original content; only the storage side is mirrored into
            // storageSlots, since those back the storage UI alone.
            invSlot.LoadSlot(storageContent, storageProperties);
            storageSlot.LoadSlot(invContent, invProperties);
            storageSlots[storage].LoadSlot(invContent, invProperties);
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
        return true;
    }

    /// <summary>
    /// Same merge-or-swap as the inventory move, with the source taken from the hotkey bar.
    /// </summary>
    public bool ReplaceHotKeySlotContent(int from, int to) {
        // get the inventory slot
        var hkSlot = GameController.instance.hotkey.GetInventorySlot(from);
        // get the storage slot
        var storageSlot = currentStorage[to];

        var invContent = hkSlot.item;
        var storageContent = storageSlot.item;

        if (invContent == null) {
            return false;
        }

        var invProperties = hkSlot.properties;
        var storageProperties = storageSlot.properties;

        if (invContent != null && invContent == storageContent && ((ItemAsset)invContent).stackable &&
                (invProperties.Quantity + storageProperties.Quantity) <= ((ItemAsset)invContent).stackSize) {
            storageSlot.AddQty(invProperties.Quantity);
            hkSlot.Clear();
            storageSlots[to].LoadSlot(storageContent, storageSlot.properties);
        } else {
            hkSlot.LoadSlot(storageContent, storageProperties);
            storageSlot.LoadSlot(invContent, invProperties);
            storageSlots[to].LoadSlot(invContent, invProperties);
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
        return true;
    }

    /// <summary>
    /// Both ends lie in currentStorage, so unlike the other two moves both mirror entries in
    /// storageSlots are refreshed.
    /// </summary>
    public bool ReplaceStorageSlotContent(int from, int to) {
        var invSlot = currentStorage[from];
        var storageSlot = currentStorage[to];

        var invContent = invSlot.item;
        var storageContent = storageSlot.item;

        if (invContent == null) {
            return false;
        }

        var invProperties = invSlot.properties;
        var storageProperties = storageSlot.properties;

        if (invContent != null && invContent == storageContent && ((ItemAsset)invContent).stackable &&
                (invProperties.Quantity + storageProperties.Quantity) <= ((ItemAsset)invContent).stackSize) {
            storageSlot.AddQty(invProperties.Quantity);
            invSlot.Clear();
            storageSlots[to].LoadSlot(storageContent, storageSlot.properties);
            storageSlots[from].Clear();
        } else {
            invSlot.LoadSlot(storageContent, storageProperties);
            storageSlot.LoadSlot(invContent, invProperties);
            storageSlots[to].LoadSlot(invContent, invProperties);
            storageSlots[from].LoadSlot(storageContent, storageProperties);
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
        return true;
    }
}

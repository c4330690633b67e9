/*
 * Keeps a fixed row of Definitions.MAXHOTKEY hotkey slots. Init builds the slot objects and their
 * HUD widgets once, then Load fills them from ES2 save data; Save writes them back along with a
 * dictionary of dropped counts. Selecting a HUD slot makes it the held slot, which
 * UseEquippedSlot, ReplaceItem and the getters then work on, and listeners learn of changes
 * through the four events. Moves between hotkeys, inventory, crafting discovery and storage go
 * through Switch or its storage variant, which stacks matching stackable items when they fit and
 * swaps slot contents otherwise. Sell and delete requests arrive from HUD panels subscribed in
 * Start.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

public class HotKeyController : MonoBehaviour {

    public ItemAssetList itemsList;

    public delegate void OnWeaponChanged(InventorySlot weapon);
    public event OnWeaponChanged onWeaponChanged;

    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    public delegate void OnItemAddedToInventory(ObjectAsset item, bool silent);
    public event OnItemAddedToInventory onItemAddedToInventory;

    public delegate void OnHotKeyItemClear();
    public event OnHotKeyItemClear onHotKeyItemClear;

    /// <summary>
    /// Index of the last HUD slot the player picked; stays -1 until a slot is selected.
    /// </summary>
    private int selectedHotKeySlot = -1;

    /// <summary>
    /// Built from the current save slot path plus Tag, so each save slot keeps its own hotkey data.
    /// </summary>
    private string SavePath { get { return GameController.instance.SlotSavePath + Tag; } }

    public string Tag { get { return "&tag=hkeys"; } }

    /// <summary>
    /// Created by SetupHotkey. Save skips while it is null, but Load and the move methods index it
    /// directly, so they must only run after Init.
    /// </summary>
    private InventorySlot[] invSlots;
    /// <summary>
    /// The slot chosen by EquipWeapon. UseEquippedSlot and ReplaceItem dereference it directly, so
    /// a slot must have been selected first; EquippedItem returns null when none has.
    /// </summary>
    private InventorySlot holdingItem;

    private bool inited;

    /// <summary>
    /// Counts keyed by string, stored under the dplist tag; this class only loads and saves them.
    /// </summary>
    Dictionary<string, int> droppedList = new Dictionary<string, int>();

    /// <summary>
    /// Presave runs on every slot before serialising, and the same array is then written twice,
    /// under SlotSavePath and SlotSavePathRaw. The dropped list is written only when it has
    /// entries.
    /// </summary>
    public void Save() {
        if (inited && invSlots != null) {
            for (int i = 0; i < invSlots.Length; i++) {
                invSlots[i].Presave();
            }
            ES2.Save(invSlots, SavePath);
            ES2.Save(invSlots, GameController.instance.SlotSavePathRaw + Tag);

        }
        if (droppedList.Count > 0) {
            ES2.Save(droppedList, GameController.instance.SlotSavePath + "&tag=dplist");
        }
    }

    void Load() {
        if (ES2.Exists(SavePath)) {
            try {
                var slots = ES2.LoadArray<InventorySlot>(SavePath);
                // A saved array longer than the current row is cut off at invSlots.Length; a
                // shorter one leaves the remaining slots as they were.
                for (int i = 0; i < slots.Length; i++) {
                    if (i >= invSlots.Length) {
                        break;
                    }
                    slots[i].Load();
                    // The saved id is looked up in itemsList to get the asset. A null asset or an
                    // id of -1 clears the slot; anything else is refreshed.
                    invSlots[i].LoadSlot(itemsList.Item((int)slots[i].properties.id), slots[i].properties);
                    if (invSlots[i].item == null || (int)invSlots[i].properties.id == -1) {
                        invSlots[i].Clear();
                    } else {
                        invSlots[i].Refresh();
                    }
                }
                if (GameController.instance.validateAccount) {
                    Validate();
                }
            } catch (EndOfStreamException) {
                Debug.Log("Hotkey failed to load");
                ClearInvSlots();
            }
        } else {
            ClearInvSlots();
        }
        // A missing dropped-list file means starting with an empty dictionary.
        if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=dplist")) {
            droppedList = ES2.LoadDictionary<string, int>(GameController.instance.SlotSavePath + "&tag=dplist");
        } else {
            droppedList.Clear();
        }
    }

    private void Validate() {
    }

    private void ClearInvSlots() {
        for (int i = 0; i < invSlots.Length; i++) {
            invSlots[i].Clear();
        }
    }

    /// <summary>
    /// SetupHotkey runs only on the first call, but every call reloads from disk, so calling Init
    /// again discards unsaved slot changes.
    /// </summary>
    public void Init() {
        if (!inited) {
            SetupHotkey();
            inited = true;
        }
        Load();
    }

    void Start() {
        // Both HUD events carry a hotkey flag. The handlers act only when it is true and treat
        // slot as an index into invSlots.
        GameController.instance.hud.ui_IAP.onSell += Hud_ui_IAP_onSell;
        GameController.instance.hud.ui_DeleteSlot.onDelete += Hud_ui_DeleteSlot_onDelete;
    }

    private void Hud_ui_DeleteSlot_onDelete(int slot, bool hotkey) {
        if (hotkey) {
            if (invSlots[slot] != null && invSlots[slot].item != null) {
                // Items marked deleteConfirmation are cleared only after the player confirms in
                // the dialog; others are cleared at once with the trash sound.
                if (invSlots[slot].item.deleteConfirmation) {
                    GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConfirmDelete(Translations.kConfirmDelete, invSlots[slot].item.Title), delegate {
                        GameController.instance.sound.PlaySfx(Sfx.trash);
                        invSlots[slot].Clear();
                    }, LanguageController.instance.Translate(Translations.kYes), GameController.instance.sound.PlayClick, LanguageController.instance.Translate(Translations.kCancel), GameController.instance.sound.PlayClick, true, true);
                } else {
                    GameController.instance.sound.PlaySfx(Sfx.trash);
                    invSlots[slot].Clear();
                }
            }
        }
    }

    private void Hud_ui_IAP_onSell(int slot, bool hotkey) {
        if (hotkey) {
            if (invSlots[slot] != null && invSlots[slot].item != null) {
                GameController.instance.sound.PlaySfx(Sfx.coin);
                GameController.instance.inventory.SellItem(invSlots[slot]);
            }
        }
    }

    private void SetupHotkey() {
        invSlots = new InventorySlot[Definitions.MAXHOTKEY];
        for (int i = 0; i < invSlots.Length; i++) {
            invSlots[i] = new InventorySlot();
            AddUIInventorySlot(invSlots[i], i);
        }
    }

    /// <summary>
    /// While SetupHotkey runs from the first Init, inited is still false, so each HUD widget is
    /// created and wired to Ui_InventorySlot_onSelectSlot only once.
    /// </summary>
    void AddUIInventorySlot(InventorySlot slot, int index) {
        if (!inited) {
            UI_HotKeySlot sl = GameController.instance.hud.ui_HotKeys.AddUISlot(slot, index);
            sl.onSelectSlot += Ui_InventorySlot_onSelectSlot;
        }
    }

    void Ui_InventorySlot_onSelectSlot(int slot) {
        GameController.instance.sound.PlaySfx(Sfx.click);
        selectedHotKeySlot = slot;
        EquipWeapon(ref invSlots[slot]);
    }

    /// <summary>
    /// Records the slot as held, then notifies onItemSelected and onWeaponChanged in that order;
    /// always returns true.
    /// </summary>
    bool EquipWeapon(ref InventorySlot slot) {
        holdingItem = slot;
        if (onItemSelected != null) {
            onItemSelected(holdingItem);
        }
        if (onWeaponChanged != null) {
            onWeaponChanged(holdingItem);
        }
        return true;
    }

    /// <summary>
    /// Weapons are not consumed here and only log an analytics event. Other items use one unit, and
    /// when Use reports false, listeners get onWeaponChanged and onHotKeyItemClear. In a
    /// multiplayer room that is not the player's own world, a quick save follows each use.
    /// </summary>
    public void UseEquippedSlot() {
        if (holdingItem.item != null && holdingItem.item.Weapon) {
            MyAnalytics.LogEvent("Weapon UseEquippedSlot", "xBUG");
        } else {
            if (!holdingItem.Use(1)) {
                onWeaponChanged(holdingItem);
                if (onHotKeyItemClear != null) {
                    onHotKeyItemClear();
                }
            }
            if (GameController.instance.multiplayer.inRoom && !GameController.instance.multiplayer.MyWorld) {
                GameController.instance.QuickSave(false, true, true);
            }
        }
    }

    /// <summary>
    /// GetSameSlot only finds a slot already holding the same stackable item with room for count,
    /// so this never fills an empty slot and returns -1 when no stack fits. Example: with stackSize
    /// 20 and a slot holding 15, count 5 fits but count 6 returns -1.
    /// </summary>
    public int AddToHotKey(ObjectAsset obj, int count, ItemProperties properties) {
        int slot = GetSameSlot(obj, count);
        if (slot == -1) {
            return -1;
        }
        invSlots[slot].UpdateItem(obj, count, properties);
        if (onItemAddedToInventory != null) {
            onItemAddedToInventory(obj, false);
        }
        GameController.instance.sound.PlaySfx(Sfx.loot);
        return slot;
    }

    /// <summary>
    /// Overwrites the held slot with one unit of obj and fresh default properties, then re-equips
    /// it so listeners see the new item.
    /// </summary>
    public void ReplaceItem(ObjectAsset obj) {
        ItemProperties p = new ItemProperties();
        holdingItem.properties = p;
        holdingItem.UpdateItem(obj, 1, p);
        if (onItemAddedToInventory != null) {
            onItemAddedToInventory(obj, false);
        }
        EquipWeapon(ref holdingItem);
        GameController.instance.sound.PlaySfx(Sfx.loot);
    }

    int GetSameSlot(ObjectAsset item, int qty = 1) {
        int result = -1;
        for (int i = 0; i < invSlots.Length; i++) {
            // A slot matches when it holds the same asset, the asset is stackable, and its
            // quantity plus qty stays within stackSize.
            if (invSlots[i].item == item && ItemAsset(item).stackable && invSlots[i].properties.quantity + qty <= ItemAsset(item).stackSize) {
                return i;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first fitting stack anywhere in the row, failing that the first empty slot,
    /// otherwise -1. Example: slots [empty, sword, wood 10] asked for 5 wood return 2 with
    /// stackSize 20, but 0 with stackSize 12.
    /// </summary>
    int GetSameOrEmptySlot(ObjectAsset item, int qty = 1) {
        int result = -1;
        for (int i = 0; i < invSlots.Length; i++) {
            if (invSlots[i].item == item && ItemAsset(item).stackable && invSlots[i].properties.quantity + qty <= ItemAsset(item).stackSize) {
                return i;
            }
            if (invSlots[i].item == null && result == -1) {
                result = i;
            }
        }
        return result;
    }

    /// <summary>
    /// Every slot whose item has DropOnDeath and CanDrop is spawned as a copy at position and then
    /// cleared. onWeaponChanged fires afterwards so listeners refresh the held slot even if it was
    /// cleared.
    /// </summary>
    public void DropAllItems(Vector2 position) {
        for (int i = 0; i < invSlots.Length; i++) {
            if (invSlots[i].item != null && invSlots[i].item.DropOnDeath) {
                if (invSlots[i].CanDrop) {
                    GameController.instance.map.SpawnItemCopy(invSlots[i], position, position, true);
                    invSlots[i].Clear();
                }
            }
        }
        if (onWeaponChanged != null) {
            onWeaponChanged(holdingItem);
        }
    }

    /// <summary>
    /// Direct cast, so an asset that is not an ItemAsset throws InvalidCastException.
    /// </summary>
    ItemAsset ItemAsset(ObjectAsset o) {
        return (ItemAsset)o;
    }

    /// <summary>
    /// Takes qty of item from slots in order. A slot that cannot cover the rest is cleared and its
    /// quantity subtracted; the slot that can calls Use with the remaining amount, and the method
    /// returns -1. Otherwise the uncovered amount is returned. Example: qty 5 with slots of 3 and 4
    /// clears the first, uses 2 from the second and returns -1; with only the 3 it returns 2.
    /// </summary>
    public int RemoveItemsFromHotKeys(ObjectAsset item, int qty = 1) {
        int left = qty;
        for (int i = 0; i < invSlots.Length; i++) {
            int usingLeft = left;
            if (invSlots[i].item == item) {
                left -= invSlots[i].Quantity;
                if (left <= 0) {
                    invSlots[i].Use(usingLeft);
                    return -1;
                } else {
                    invSlots[i].Clear();
                }
            }
        }
        return left;
    }

    public int GetQuantityOf(ObjectAsset item) {
        int total = 0;
        for (int i = 0; i < invSlots.Length; i++) {
            if (invSlots[i].item == item) {
                total += invSlots[i].Quantity;
            }
        }
        return total;
    }

    /// <summary>
    /// These methods map HUD indexes to slots in the hotkey row, inventory, crafting or storage and
    /// pass them to Switch. Only inventory-to-hotkey enables the repair path.
    /// </summary>
    public void MoveFromHotKeyToHotKey(int from, int to) {
        Switch(invSlots[from], invSlots[to]);
    }

    public void MoveInventoryToHotKey(int from, int to) {
        InventorySlot inv = GameController.instance.inventory.GetInventorySlot(from);
        Switch(inv, invSlots[to], true);
    }

    public void MoveToInventory(int from, int to) {
        InventorySlot inv = GameController.instance.inventory.GetInventorySlot(to);
        Switch(invSlots[from], inv);
    }

    public void FromDiscoveryToHotKey(int from, int to) {
        InventorySlot inv = GameController.instance.craft.GetInventorySlot(from);
        Switch(inv, invSlots[to]);
    }

    /// <summary>
    /// Storage keeps two parallel arrays, CurrentStorage and ManagedStorage, and both are updated
    /// at the same index. An empty storage slot ends the move with no sound.
    /// </summary>
    public void FromStorageToHotKey(int from, int to) {
        InventorySlot cInv = GameController.instance.storage.CurrentStorage[from];
        InventorySlot mInv = GameController.instance.storage.ManagedStorage[from];
        ObjectAsset storageMoving = cInv.item;
        ObjectAsset hotkeyMoving = invSlots[to].item;
        if (storageMoving == null && (hotkeyMoving != null || storageMoving == null)) {
            return;
        }
        ItemProperties storageProp = cInv.properties;
        ItemProperties hotkeyProp = invSlots[to].properties;
        // The same stackable item that fits is merged into the hotkey slot and both storage copies
        // are cleared. Anything else swaps contents, with both storage arrays taking the hotkey
        // item.
        if (hotkeyMoving != null && storageMoving == hotkeyMoving && ((ItemAsset)storageMoving).stackable && storageProp.Quantity + hotkeyProp.Quantity <= ((ItemAsset)storageMoving).stackSize) {
            invSlots[to].AddQty(storageProp.Quantity);
            cInv.Clear();
            mInv.Clear();
        } else {
            cInv.LoadSlot(hotkeyMoving, hotkeyProp);
            mInv.LoadSlot(hotkeyMoving, hotkeyProp);
            invSlots[to].LoadSlot(storageMoving, storageProp);
        }
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    /// <summary>
    /// Does nothing when from is empty. Example: with stackSize 99, from holding 30 wood and to
    /// holding 50 leaves to with 80 and clears from; with 60 and 50 the two slots swap instead.
    /// </summary>
    void Switch(InventorySlot from, InventorySlot to, bool fromInventory = false) {
        ObjectAsset fromItem = from.item;
        ObjectAsset toItem = to.item;

        if (fromItem == null || (fromItem == null && toItem == null)) {
            return;
        }
        // Dropping a repair item from the inventory onto a weapon repairs the weapon instead of
        // moving anything.
        if (fromInventory && fromItem.Repair && to != null && toItem != null && toItem.Weapon) {
            RepairItem(from, fromItem, to);
            return;
        }
        ItemProperties fromProps = from.properties;
        ItemProperties toProps = to.properties;
        
        if (fromItem != null && fromItem == toItem && ((ItemAsset)fromItem).stackable && fromProps.Quantity + toProps.Quantity <= ((ItemAsset)fromItem).stackSize) {
            to.AddQty(fromProps.Quantity);
            from.Clear();
        } else {
            from.LoadSlot(toItem, toProps);
            to.LoadSlot(fromItem, fromProps);
        }
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    /// <summary>
    /// The repair item's HP goes to the weapon slot. The use sound plays and one unit of the repair
    /// item is used only when that repair reports success.
    /// </summary>
    private void RepairItem(InventorySlot from, ObjectAsset fromAsset, InventorySlot to) {
        if (to.RepairItem(fromAsset.HP)) {
            GameController.instance.sound.PlaySfx(from.item.useSound);
            from.Use(1);
        }
    }

    #region [[ GETTERS ]]

    public InventorySlot GetInventorySlot(int slotIndex) {
        return invSlots[slotIndex];
    }

    public InventorySlot WeaponSlot {
        get { return holdingItem; }
    }

    public ObjectAsset EquippedItem {
        get {
            return (holdingItem == null) ? null : holdingItem.item;
        }
    }
    #endregion
}

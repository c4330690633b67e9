using System.IO;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The backpack: Definitions.MAXSLOTS slots bound to UI_Inventory, plus the coin purse. Both are
/// saved per save slot under "&amp;tag=inv" and "&amp;tag=coins", like the hotkeys.
/// </summary>
public class InventoryController : MonoBehaviour {

    public delegate void OnPlaySound(Sfx sfx);
    public event OnPlaySound onPlaySound;

    private InventorySlot[] invSlots;
    private UI_Inventory ui;
    private ObscuredInt coins = 0;
    private int selectedSlot = -1;
    private bool inited;

    public string Tag { get { return "&tag=inv"; } }
    public string CoinsTag { get { return "&tag=coins"; } }

    private string SavePath { get { return GameController.instance.SlotSavePath + Tag; } }

    void Start() {
        GameController.instance.hud.ui_IAP.onSell += Hud_ui_IAP_onSell;
        GameController.instance.hud.ui_DeleteSlot.onDelete += Hud_ui_DeleteSlot_onDelete;
    }

    /// <summary>
    /// The slots and their UI are built on the first call only; every call reloads the current
    /// save slot into them.
    /// </summary>
    public void Init(UI_Inventory ui) {
        if (!inited) {
            this.ui = ui;
            invSlots = new InventorySlot[Definitions.MAXSLOTS];
            for (int i = 0; i < invSlots.Length; i++) {
                invSlots[i] = new InventorySlot();
                UI_InventorySlot sl = ui.AddUISlot(invSlots[i], i);
                if (sl != null) {
                    sl.onSelectSlot += Ui_InventorySlot_onSelectSlot;
                }
            }
            inited = true;
        }
        selectedSlot = -1;
        Load();
    }

    void Ui_InventorySlot_onSelectSlot(int slot) {
        selectedSlot = slot;
    }

    public void Save() {
        if (!inited) {
            return;
        }
        for (int i = 0; i < invSlots.Length; i++) {
            invSlots[i].Presave();
        }
        ES2.Save(invSlots, SavePath);
        ES2.Save(invSlots, GameController.instance.SlotSavePathRaw + Tag);
        ES2.Save((int)coins, GameController.instance.SlotSavePath + CoinsTag);
        ES2.Save((int)coins, GameController.instance.SlotSavePathRaw + CoinsTag);
    }

    void Load() {
        ClearSlots();
        if (ES2.Exists(SavePath)) {
            try {
                InventorySlot[] slots = ES2.LoadArray<InventorySlot>(SavePath);
                ItemAssetList items = GameController.instance.hotkey.itemsList;
                for (int i = 0; i < slots.Length && i < invSlots.Length; i++) {
                    slots[i].Load();
                    invSlots[i].LoadSlot(items.Item((int)slots[i].properties.id), slots[i].properties);
                    if (invSlots[i].item == null || (int)invSlots[i].properties.id <= 0) {
                        invSlots[i].Clear();
                    }
                }
            } catch (EndOfStreamException) {
                Debug.Log("Inventory failed to load");
                ClearSlots();
            }
        }
        string coinsPath = GameController.instance.SlotSavePath + CoinsTag;
        coins = ES2.Exists(coinsPath) ? ES2.Load<int>(coinsPath) : 0;
    }

    void ClearSlots() {
        for (int i = 0; i < invSlots.Length; i++) {
            invSlots[i].Clear();
        }
    }

    void PlaySound(Sfx sfx) {
        if (onPlaySound != null) {
            onPlaySound(sfx);
        }
    }

    /// <summary>
    /// A stackable item first goes onto a matching hotbar stack with room, then onto a matching
    /// backpack stack, then into the first empty backpack slot. Returns the amount added, or -1
    /// when nothing fits (and "Inventory is full" shows).
    /// </summary>
    public int AddToInventory(ObjectAsset item, int qty, ItemProperties props = default(ItemProperties), bool useActivatedSlotOnly = false) {
        if (!inited || item == null) {
            return -1;
        }
        if (qty < 1) {
            qty = 1;
        }
        if (GameController.instance.hotkey.AddToHotKey(item, qty, props) != -1) {
            return qty;
        }
        int slot = GetSameOrEmptySlot(item, qty);
        if (slot == -1) {
            GameController.instance.hud.ui_Message.Show(Translations.kInventoryFullText, true);
            return -1;
        }
        invSlots[slot].UpdateItem(item, qty, props);
        PlaySound(Sfx.loot);
        return qty;
    }

    /// <summary>
    /// Takes up to qty of the item from the backpack, first slots first. Returns how many are
    /// still owed (0 when all were paid).
    /// </summary>
    public int RemoveItemsFromInventory(ObjectAsset item, int qty) {
        int left = qty;
        for (int i = 0; i < invSlots.Length && left > 0; i++) {
            if (invSlots[i].item != null && invSlots[i].item == item) {
                int take = Mathf.Min(left, invSlots[i].Quantity);
                invSlots[i].Use(take);
                left -= take;
            }
        }
        return left;
    }

    /// <summary>
    /// A stackable slot of the same item with room for qty wins; otherwise the first empty slot.
    /// -1 means the backpack is full.
    /// </summary>
    public int GetSameOrEmptySlot(ObjectAsset item, int qty) {
        int empty = -1;
        ItemAsset asset = item as ItemAsset;
        for (int i = 0; i < invSlots.Length; i++) {
            if (asset != null && invSlots[i].item == item && asset.stackable && invSlots[i].Quantity + qty <= asset.stackSize) {
                return i;
            }
            if (invSlots[i].item == null && empty == -1) {
                empty = i;
            }
        }
        return empty;
    }

    public int GetQuantityOf(ObjectAsset item) {
        int total = 0;
        for (int i = 0; i < invSlots.Length; i++) {
            if (invSlots[i].item != null && invSlots[i].item == item) {
                total += invSlots[i].Quantity;
            }
        }
        return total;
    }

    public int GetCurrency {
        get { return coins; }
    }

    public void ConsumeCoins(int amount) {
        coins = Mathf.Max(0, (int)coins - amount);
        PlaySound(Sfx.coin);
    }

    /// <summary>
    /// Sells the whole stack for SellValue coins each and empties the slot.
    /// </summary>
    public void SellItem(InventorySlot slot) {
        if (slot == null || slot.item == null) {
            return;
        }
        if (!slot.item.CanSell) {
            GameController.instance.hud.ui_Message.Show(Translations.kCantSell, true);
            return;
        }
        coins = (int)coins + slot.item.SellValue * Mathf.Max(1, slot.Quantity);
        slot.Clear();
    }

    /// <summary>
    /// Trashes the backpack slot last selected in UI_Inventory, asking first for items with
    /// deleteConfirmation.
    /// </summary>
    public void TrashSelectedItem() {
        if (selectedSlot < 0 || invSlots == null) {
            return;
        }
        TrashSlot(selectedSlot);
    }

    void TrashSlot(int index) {
        InventorySlot slot = invSlots[index];
        if (slot.item == null) {
            return;
        }
        if (slot.item.deleteConfirmation) {
            GameController.instance.hud.ui_Confirm.ShowConfirm(Helpers.ConfirmDelete(Translations.kConfirmDelete, slot.item.Title), delegate {
                PlaySound(Sfx.trash);
                slot.Clear();
            }, LanguageController.instance.Translate(Translations.kYes), GameController.instance.sound.PlayClick, LanguageController.instance.Translate(Translations.kCancel), GameController.instance.sound.PlayClick, true, true);
        } else {
            PlaySound(Sfx.trash);
            slot.Clear();
        }
    }

    private void Hud_ui_DeleteSlot_onDelete(int slot, bool hotkey) {
        if (!hotkey && inited) {
            TrashSlot(slot);
        }
    }

    private void Hud_ui_IAP_onSell(int slot, bool hotkey) {
        if (!hotkey && inited && invSlots[slot].item != null) {
            PlaySound(Sfx.coin);
            SellItem(invSlots[slot]);
        }
    }

    public InventorySlot GetInventorySlot(int index) {
        return invSlots[index];
    }
}

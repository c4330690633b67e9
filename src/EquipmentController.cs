using System.IO;
using UnityEngine;

/// <summary>
/// What the player wears: helmet, armour, two accessories and the quiver. Saved per save slot
/// under "&amp;tag=equip"; every change raises onEquipmentChanged, which PlayerController turns into
/// defence, immunities and sprites. An item with a negative enchantment, or equipment that lowers
/// defence, is cursed and cannot be taken off.
/// </summary>
public class EquipmentController : MonoBehaviour {

    public delegate void OnEquipmentChanged(InventorySlot helmet, InventorySlot armor, InventorySlot accessory, InventorySlot accessory2, InventorySlot projectile);
    public event OnEquipmentChanged onEquipmentChanged;

    public const int HELMET = 0, ARMOR = 1, ACCESSORY = 2, ACCESSORY2 = 3, QUIVER = 4;

    private InventorySlot[] slots;
    private bool inited;

    public string Tag { get { return "&tag=equip"; } }

    private string SavePath { get { return GameController.instance.SlotSavePath + Tag; } }

    void Awake() {
        slots = new InventorySlot[5];
        for (int i = 0; i < slots.Length; i++) {
            slots[i] = new InventorySlot();
        }
    }

    public void Init() {
        inited = true;
        Load();
        Refresh();
    }

    public void Refresh() {
        if (!inited) {
            return;
        }
        if (onEquipmentChanged != null) {
            onEquipmentChanged(slots[HELMET], slots[ARMOR], slots[ACCESSORY], slots[ACCESSORY2], slots[QUIVER]);
        }
    }

    public void Save() {
        if (!inited) {
            return;
        }
        for (int i = 0; i < slots.Length; i++) {
            slots[i].Presave();
        }
        ES2.Save(slots, SavePath);
        ES2.Save(slots, GameController.instance.SlotSavePathRaw + Tag);
    }

    void Load() {
        for (int i = 0; i < slots.Length; i++) {
            slots[i].Clear();
        }
        if (!ES2.Exists(SavePath)) {
            return;
        }
        try {
            InventorySlot[] saved = ES2.LoadArray<InventorySlot>(SavePath);
            ItemAssetList items = GameController.instance.hotkey.itemsList;
            for (int i = 0; i < saved.Length && i < slots.Length; i++) {
                saved[i].Load();
                slots[i].LoadSlot(items.Item((int)saved[i].properties.id), saved[i].properties);
                if (slots[i].item == null || (int)slots[i].properties.id <= 0) {
                    slots[i].Clear();
                }
            }
        } catch (EndOfStreamException) {
            Debug.Log("Equipment failed to load");
        }
    }

    public InventorySlot GetEquipmentSlot(int index) {
        return slots[index];
    }

    bool Cursed(InventorySlot slot) {
        return slot.item != null && (slot.properties.Enchant < 0 || (slot.item is EquipmentAsset && ((EquipmentAsset)slot.item).Defense < 0));
    }

    int TargetSlot(ObjectAsset item) {
        if (item.Helmet) return HELMET;
        if (item.Armor) return ARMOR;
        if (item.Projectile) return QUIVER;
        if (item.Ring || item.Shield) {
            if (slots[ACCESSORY].item == null || (slots[ACCESSORY2].item != null && Cursed(slots[ACCESSORY2]))) return ACCESSORY;
            if (slots[ACCESSORY2].item == null || Cursed(slots[ACCESSORY])) return ACCESSORY2;
            return ACCESSORY;
        }
        return -1;
    }

    /// <summary>
    /// Moves the item of an inventory or hotbar slot onto the body; what was worn there goes back
    /// into that slot. Arrows of the same kind stack in the quiver.
    /// </summary>
    public bool Equip(InventorySlot from) {
        if (!inited || from == null || from.item == null) {
            return false;
        }
        int target = TargetSlot(from.item);
        if (target == -1) {
            return false;
        }
        InventorySlot worn = slots[target];
        if (Cursed(worn)) {
            GameController.instance.hud.ui_Message.Show(Translations.kUnableToRemoveCursedText, true);
            return false;
        }
        ObjectAsset item = from.item;
        if (target == QUIVER && worn.item == item) {
            worn.AddQty(from.Quantity);
            from.Clear();
        } else {
            ObjectAsset oldItem = worn.item;
            ItemProperties oldProps = worn.properties;
            worn.LoadSlot(item, from.properties);
            from.LoadSlot(oldItem, oldProps);
        }
        if (from == GameController.instance.hotkey.WeaponSlot) {
            GameController.instance.hud.ui_HotKeys.ReselectCurrentHotkey();
        }
        GameController.instance.hud.ui_Message.Show(Format(Translations.kEquippedText, item.Title), false);
        GameController.instance.sound.PlaySfx(Sfx.click);
        Refresh();
        return true;
    }

    /// <summary>
    /// Puts the worn item back into the backpack (or hotbar stack). Refused for a cursed item or
    /// a full backpack.
    /// </summary>
    public bool Unequip(int index) {
        if (!inited || slots[index].item == null) {
            return false;
        }
        InventorySlot worn = slots[index];
        if (Cursed(worn)) {
            GameController.instance.hud.ui_Message.Show(Translations.kUnableToRemoveCursedText, true);
            return false;
        }
        ObjectAsset item = worn.item;
        if (GameController.instance.inventory.AddToInventory(item, worn.Quantity, worn.properties, false) == -1) {
            return false;
        }
        worn.Clear();
        GameController.instance.hud.ui_Message.Show(Format(Translations.kUnequippedText, item.Title), false);
        GameController.instance.sound.PlaySfx(Sfx.click);
        Refresh();
        return true;
    }

    string Format(string key, string title) {
        return LanguageController.instance.Translate(key).Replace("%s", title);
    }

    /// <summary>
    /// Takes one arrow from the quiver and returns its ammo, or null when the quiver is empty.
    /// </summary>
    public AmmoAsset UseArrow() {
        if (!inited || slots[QUIVER].item == null) {
            return null;
        }
        AmmoAsset ammo = ((ItemAsset)slots[QUIVER].item).ammoAsset;
        if (!slots[QUIVER].Use(1)) {
            Refresh();
        }
        return ammo;
    }

    /// <summary>
    /// The drop-protection ring is destroyed in place of the items it saved on death.
    /// </summary>
    public void DestroyRingOfDeath() {
        if (!inited) {
            return;
        }
        for (int i = ACCESSORY; i <= ACCESSORY2; i++) {
            if (slots[i].item != null && slots[i].AccessoryProperty == ItemProperty.DropProtect) {
                slots[i].Clear();
                Refresh();
                return;
            }
        }
    }
}

/*
 * Selection events from the hotbar, storage, shop and purchase controllers all reach ShowItem,
 * which fills the panel from the slot and keeps it as current. Equip passes that slot to the
 * equipment controller, and Clear and Close empty the panel and forget it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of the selected item (backpack, hotbar, storage, shop): icon, title and stats, with an
/// Equip button for wearable items. A shop's item is only shown: it is not the player's to equip.
/// </summary>
public class UI_ItemInfo : MonoBehaviour {

    public delegate void OnPlaySound(Sfx sfx);
    public event OnPlaySound onPlaySound;

    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI desc;
    [SerializeField] GameObject equipButton;

    InventorySlot current;

    void Start() {
        GameController gc = GameController.instance;
        gc.hotkey.onItemSelected += ShowItem;
        gc.storage.onItemSelected += ShowItem;
        // ShowItem runs first, then current and the button are dropped, so Equip has nothing to
        // act on for a shop row.
        gc.shop.onItemSelected += slot => { ShowItem(slot); current = null; equipButton.SetActive(false); };
        gc.iap.onItemSelected += ShowItem;
        Clear();
    }

    public void ShowItem(InventorySlot slot) {
        // A null slot or an empty one resets the panel rather than leaving the previous item's
        // details.
        if (slot == null || slot.item == null) {
            Clear();
            return;
        }
        current = slot;
        ObjectAsset item = slot.item;
        icon.sprite = item.ItemSprite;
        icon.enabled = true;
        title.text = Helpers.ItemTitleString(item);
        desc.text = Helpers.UpdateStatsText(item, slot.EnchantValue, slot.EnchantmentProperty);
        equipButton.SetActive(item.Helmet || item.Armor || item.Ring || item.Shield || item.Projectile);
    }

    public void Clear() {
        current = null;
        icon.enabled = false;
        title.text = string.Empty;
        desc.text = string.Empty;
        equipButton.SetActive(false);
    }

    public void Equip() {
        // The slot is redrawn only when Equip reports success, so the panel shows it as it is
        // after equipping.
        if (current != null && GameController.instance.equipment.Equip(current)) {
            ShowItem(current);
        }
    }

    public void Close() {
        if (onPlaySound != null) onPlaySound(Sfx.click);
        Clear();
    }
}

/*
 * Shows one treasure item slot and reports its changes to listeners. Init marks it as a non-hotkey
 * slot, names it by index, and subscribes two handlers to the inventory slot's onChange: the usual
 * slot refresh and a relay that raises onSlotUpdated. Enable and Disable show or hide the slot
 * through its CanvasGroup, switching input together with visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Photon;
using MovementEffects;

public class UI_TreasureSlot : UI_InventorySlot {

    public delegate void OnSlotUpdated();
    public event OnSlotUpdated onSlotUpdated;

    public CanvasGroup canvasGroup;

    public override void Init(InventorySlot slot, bool hotkey, int index) {
        hotKey = false;
        slotIndex = index;
        name = "Treasure_" + slotIndex;
        // Subscribing both handlers means each slot change both redraws the slot and notifies
        // onSlotUpdated listeners.
        slot.onChange += this.Slot_onChange;
        slot.onChange += this.RefreshCraftingList;
    }

    public override void Select() {
        base.Select();
        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    protected override void Slot_onIdentified(ItemProperties properties) {
        qty.text = properties.quantity.ToString();

        // Stacks of 0 or 1 hide the count, so only real stacks show a number.
        if (properties.quantity <= 1) {
            qty.enabled = false;
        }
        else {
            qty.enabled = true;
        }

        // Items with HP show a full bar, set as 1 of 1, rather than their actual remaining life.
        if (properties.item.HP > 0) {
            lifeBar.gameObject.SetActive(true);
            lifeBar.maxValue = 1;
            lifeBar.value = 1;
        }
        else {
            lifeBar.gameObject.SetActive(false);
        }

        Slot_onEnchant(properties.Enchant);
    }

    public void Enable() {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    public void Disable() {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// The parameters only match onChange's signature; the method simply raises onSlotUpdated when
    /// anything is subscribed.
    /// </summary>
    private void RefreshCraftingList (Sprite sprite, ItemProperties properties) {
        if (onSlotUpdated != null) {
            onSlotUpdated();
        }
    }

}

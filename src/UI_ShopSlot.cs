/*
 * Shop version of an inventory slot. Init shows the item's sprite, shows the count only when it is
 * above one, deselects the slot and reveals it. It also listens to the InventorySlot's changes.
 * Pointer down and up are overridden to do nothing, and Select plays a click after the base
 * selection.
 */
using UnityEngine;

using UnityEngine.UI;

public class UI_ShopSlot : UI_InventorySlot
{
    public delegate void OnSlotUpdated();
    public event OnSlotUpdated onSlotUpdated;

    [SerializeField] private CanvasGroup canvasGroup;
    private InventorySlot current;

    public override void Init(InventorySlot slot, bool hotkey, int index)
    {
        hotKey = false;
        slotIndex = index;
        name = "ShopSlot_" + slotIndex;
        // A pooled slot re-initialised stops listening to the InventorySlot it showed before.
        if (current != null)
            current.onChange -= Slot_onChange;
        current = slot;
        slot.onChange += Slot_onChange;
        itemImage.sprite = slot.item.sprite;

        // A quantity of 1 or 0 hides the number; a quantity of 5 shows "5".
        if (slot.Quantity > 1)
        {
            qty.enabled = true;
            qty.text = slot.Quantity.ToString();
        }
        else
        {

            qty.enabled = false;
        }

        itemImage.enabled = true;
        Deselect();

        CanvasOn();
    }

    public void Init(InventorySlot slot)
    {
        CanvasOn();
    }

    /// <summary>
    /// Hides the slot but keeps its current binding and change listener.
    /// </summary>
    public void Hide()
    {
        CanvasOn(false);
    }

    protected void CanvasOn(bool on = true)
    {
        if (on)
        {
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;

        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;

        }
    }

    protected override void OnDown()
    {
    
    }
    
    protected override void OnUp()
    {
    
    }

    public override void Select()
    {
        base.Select();

        GameController.instance.sound.PlaySfx(Sfx.click);
    }
}

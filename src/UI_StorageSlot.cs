/*
 * Storage version of an inventory slot. The four-argument Init names the slot, records its index
 * and listens to the InventorySlot's changes. The one-argument Init and Hide only reveal or hide
 * it through its own CanvasGroup, and Select plays a click after the base selection.
 */
using UnityEngine;

using UnityEngine.UI;


public class UI_StorageSlot :UI_InventorySlot  {

    public delegate void OnSlotUpdated();
    public event OnSlotUpdated onSlotUpdated;

    [SerializeField] private CanvasGroup canvasGroup;
   
    public override void Init(InventorySlot slot, bool hotkey, int index)
    {
        hotKey = false;
        slotIndex = index;
        name = "StorageSlot_" + slotIndex;
        slot.onChange += Slot_onChange;
    }

    public void Init(InventorySlot slot)
    {
        CanvasOn();
    }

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

    public override void Select()
    {
        base.Select();

        GameController.instance.sound.PlaySfx(Sfx.click);
    }
}

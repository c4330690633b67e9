/*
 * Storage panel that shows a container's slots and resolves drag-and-drop between storage,
 * inventory and hotkey slots. CreateStorageSlot makes each slot and wires its events into this
 * panel and into the HUD's inventory and hotkey bars. ShowStorage only reveals existing slots.
 * CurrentHoverSlot tracks the hovered storage slot, so on a release the panel asks
 * StorageController to move contents to it.
 */
using TMPro;

using System.Collections.Generic;

using UnityEngine;


public class UI_Storage : UI_Panel
{
    public Transform list;
    public GameObject storageSlotPrefab;
    public TextMeshProUGUI title;
    private StorageController storage;
    /// <summary>
    /// Storage slot under the pointer, or -1 when there is none. Every release handler resets it to
    /// -1.
    /// </summary>
    private int CurrentHoverSlot = -1;
    private List<UI_StorageSlot> storageSlots = new List<UI_StorageSlot>();

    protected override void Setup()
    {
        base.Setup();
        CanvasOn(false);
    }

    private void Start()
    {
        storage = GameController.instance.storage;
    }

    /// <summary>
    /// With size 0 only the title changes and the panel stays hidden. Indexes beyond the pool stay
    /// hidden.
    /// </summary>
    public void ShowStorage(InventorySlot[] slots, int size, string title)
    {
        ClearSlots();

        this.title.text = title;

        if (size == 0)
            return;

        for (int i = 0; i < size; i++)
        {
            if (i < storageSlots.Count)
            {
                storageSlots[i].Init(slots[i]);
            }

        }

        ShowPanel();

        CanvasOn();
    }

    protected override void HidePanel()
    {
        base.HidePanel();

        CanvasOn(false);
    }

    public UI_StorageSlot CreateStorageSlot(InventorySlot invSlot, int index)
    {
        GameObject go = Instantiate(storageSlotPrefab);
        go.transform.SetParent(list, false);

        UI_StorageSlot slot = go.GetComponent<UI_StorageSlot>();
        slot.Init(invSlot, false, index);
        storageSlots.Add(slot);
        slot.onEnterSlot += OnEnterSlot;
        slot.onExitSlot += OnExitSlot;

        slot.onSelectSlot += DeselectAllBut;

        // Release listeners run in subscription order: inventory, then hotkeys, then this panel's
        // handler, which clears the hover last.
        slot.onUpSlot += GameController.instance.hud.ui_Inventory.OnStorageUpSlot;
        slot.onUpSlot += GameController.instance.hud.ui_HotKeys.OnStorageUpSlot;
        slot.onUpSlot += CSlot_onUpSlot;
        slot.onDownSlot += GameController.instance.hud.ui_Inventory.OnDownSlot;
        slot.onDragging += GameController.instance.hud.ui_Inventory.OnDragging;

        return slot;
    }

    private void ClearSlots()
    {
        for (int i = 0; i < storageSlots.Count; i++)
        {
            storageSlots[i].Hide();
        }
    }

    public void DeselectAllBut(int slot)
    {
        for (int i = 0; i < storageSlots.Count; i++)
        {
            if (i == slot)
            {
                continue;
            }

            storageSlots[i].Deselect();
        }
    }

    public void OnEnterSlot(int enter)
    {
        CurrentHoverSlot = enter;
    }
    public void OnExitSlot(int exit)
    {
        CurrentHoverSlot = -1;
    }

    /// <summary>
    /// Handles a storage slot dropped onto another storage slot. Nothing moves when no slot is
    /// hovered or when a slot is dropped on itself. Example: releasing slot 2 over slot 5 calls
    /// ReplaceStorageSlotContent(2, 5).
    /// </summary>
    private void CSlot_onUpSlot(int up)
    {
        if (CurrentHoverSlot != -1 && up != CurrentHoverSlot)
        {
            storage.ReplaceStorageSlotContent(up, CurrentHoverSlot);
        }

        CurrentHoverSlot = -1;
    }

    /// <summary>
    /// up is taken as an inventory slot index, and the hovered storage slot is the target. A hover
    /// of -1 means the drop landed elsewhere.
    /// </summary>
    public void OnInventorySlotUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            storage.ReplaceInventorySlotContent(up, CurrentHoverSlot);
        }

        CurrentHoverSlot = -1;
    }

    /// <summary>
    /// Same as the inventory case, then reselects the current hotkey so the hotkey bar reflects the
    /// changed slot.
    /// </summary>
    public void OnHotKeyUpSlot(int up)
    {
        if (CurrentHoverSlot != -1)
        {
            storage.ReplaceHotKeySlotContent(up, CurrentHoverSlot);
            GameController.instance.hud.ui_HotKeys.ReselectCurrentHotkey();
        }    

        CurrentHoverSlot = -1;
    }
}
